/*
 * Models a family of 7400-series logic chips inside one circuit element, whose behaviour depends
 * on its part-number name. OnNameChanged upper-cases _name, looks it up in the static _icTypes
 * table and creates a fresh instance of the matching nested IC class; for an unknown name it
 * leaves _ic null. That instance reports the pin count through NumPins and marks pin roles in
 * SetupPins when CreatePins runs. On every execute it reads the boolean Value of the shared pins
 * array and writes its outputs back. Counters, flip-flops and shift registers keep their memory in
 * fields of the IC instance, so a new name starts them fresh.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Circuit.Editors;
using CrossGraphics;
using CrossPlatformLibrary.Interface;

namespace Circuit.Elements
{
    public class IC7400Elm : ChipElm
    {
        /// <summary>
        /// Null whenever the name has no table entry; every member that uses it guards against
        /// that.
        /// </summary>
        private IC _ic;
        /// <summary>
        /// Keys are upper-case part numbers. Several keys share a class: 7442, 7442.2 and 744002
        /// all give IC744002, 741G00 gives IC7400, 741G04 and 744004 give IC7404, and 744074 gives
        /// IC7474.
        /// </summary>
        private static Dictionary<string, Type> _icTypes;
        /// <summary>
        /// Number of pins flagged as outputs when the chip was chosen; it decides the chip's
        /// NeedsAnalysis flag.
        /// </summary>
        private int _numVoltSources;
        /// <summary>
        /// Pin count reported through NumPins; zero when no chip matches.
        /// </summary>
        private int _postCount;
        private string _chipLabel;

        public IC7400Elm()
        {
            Name = "7400";
        }

        public IC7400Elm(CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base(sim, xa, ya, xb, yb, f)
        {
            // The part number is the first token this element reads, the same value DumpValues
            // writes back.
            Name = st.nextToken();
        }

        protected override IEnumerable<object> DumpValues()
        {
            yield return _name;
        }

        protected override int NumPins => _postCount;

        /// <summary>
        /// Chips with higher output drive, such as the 7406 at 10 V, raise the high level above the
        /// base element's.
        /// </summary>
        protected override double HighVoltage => _ic == null ? base.HighVoltage : _ic.HighOutputVoltage;

        static IC7400Elm()
        {
            _icTypes = new Dictionary<string, Type> {
                { "7400", typeof(IC7400) }, { "7402", typeof(IC7402) }, { "7404", typeof(IC7404) },
                { "7406", typeof(IC7406) }, { "7407", typeof(IC7407) }, { "7408", typeof(IC7408) },
                { "7410", typeof(IC7410) }, { "7414", typeof(IC7414) }, { "7416", typeof(IC7416) },
                { "7417", typeof(IC7417) }, { "7430", typeof(IC7430) }, { "7432", typeof(IC7432) },
                { "7437", typeof(IC7437) }, { "7438", typeof(IC7438) }, { "7440", typeof(IC7440) },
                { "7442", typeof(IC744002) }, { "7442.2", typeof(IC744002) }, { "7450", typeof(IC7450) },
                { "7474", typeof(IC7474) }, { "7485", typeof(IC7485) }, { "7486", typeof(IC7486) },
                { "7493", typeof(IC7493) }, { "74148", typeof(IC74148) }, { "74153", typeof(IC74153) },
                { "74154", typeof(IC74154) }, { "74157", typeof(IC74157) }, { "74163", typeof(IC74163) },
                { "74164", typeof(IC74164) }, { "74166", typeof(IC74166) }, { "74175", typeof(IC74175) },
                { "74283", typeof(IC74283) }, { "74393", typeof(IC74393) }, { "74595", typeof(IC74595) },
                { "74832", typeof(IC74832) }, { "741G00", typeof(IC7400) }, { "741G02", typeof(IC741G02) },
                { "741G04", typeof(IC7404) }, { "741G32", typeof(IC741G32) }, { "741G86", typeof(IC741G86) },
                { "744002", typeof(IC744002) }, { "744004", typeof(IC7404) }, { "744074", typeof(IC7474) },
                { "744075", typeof(IC744075) },
            };
        }

        public override string DescriptionText
        {
            get { return "7400-series logic ICs"; }
        }

        public override string WikipediaUrl
        {
            get { return "https://en.wikipedia.org/wiki/7400-series_integrated_circuits"; }
        }

        public override IEnumerable<string> Links
        {
            get
            {
                // The datasheet link is offered only for a known chip; otherwise the sequence is
                // empty.
                if (_ic != null)
                {
                    yield return Strings.Url(_ic.DataSheet);
                }
            }
        }

        /// <summary>
        /// Without a chip there is nothing to reset. Otherwise the chip's internal state is cleared
        /// first and then its logic runs once, so the outputs match the cleared state before the next
        /// simulation step drives them.
        /// </summary>
        public override void reset()
        {
            if (_ic == null)
            {
                return;
            }

            _ic.Reset();
            execute();
        }

        protected override void CreatePins()
        {
            // With no chip, no pin roles are set, which matches the zero pin count.
            _ic?.SetupPins(pins);
        }

        public override void doStep()
        {
            base.doStep();
        }

        protected override void execute()
        {
            _ic?.Execute(pins);
        }

        protected override string ChipLabel
        {
            get { return _chipLabel; }
        }

        protected override void OnNameChanged()
        {
            Type type;
            // The name is upper-cased before lookup, so 741g32 finds the 741G32 entry. A null name
            // counts as unknown.
            if (_name == null || !_icTypes.TryGetValue(_name.ToUpper(), out type))
            {
                _ic = null;
                _postCount = 0;
            }
            else
            {
                // A new instance each time, so counters, latches and edge memories start from
                // their field defaults.
                _ic = (IC)Activator.CreateInstance(type);
                // Counts the Output flags in the pins array as it stands at this call;
                // NeedsAnalysis is set when at least one pin is an output.
                _numVoltSources = pins.Count(pin => pin.Output);
                _ic.NeedsAnalysis = _numVoltSources > 0;
                _postCount = _ic.NumPins;
            }

            SetLabels();
        }

        private void SetLabels()
        {
            // The 7416, 7406 and 7417 all show the chip label 7407-A. Every other chip, and an
            // unknown name, shows its own name.
            _chipLabel = _ic == null ? _name : ((_ic is IC7416 || _ic is IC7406 || _ic is IC7417) ? "7407-A" : _name);
            // For example, IC7432 with output pins gives "7432 NeedsAnalysis", while an unknown
            // name gives "Unknown Type".
            LabelText = _ic == null ? "Unknown Type" : (_ic.Name + (_ic.NeedsAnalysis ? " NeedsAnalysis" : ""));
        }

        public override EditInfo getEditInfo(int n)
        {
            // Only field 0 exists. It shows the leading digits of the name as a number, so 741G32
            // shows 741 and 7442.2 shows 7442; with no chip it shows 7400. Other indices return
            // null.
            return n == 0 ? new EditInfo("Part Number", _ic == null ? 7400 : double.Parse(new string(_name.TakeWhile(char.IsDigit).ToArray()), CultureInfo.InvariantCulture)) { IsIntegral = true } : null;
        }

        /// <summary>
        /// Only field 0 is handled. Its value is turned into the chip name, so an entry of 7432 sets
        /// the name "7432".
        /// </summary>
        public override void setEditValue(int n, EditInfo ei)
        {
            if (n == 0)
            {
                // The cast truncates, so an entry of 7432.9 also becomes 7432.
                Name = ((int)ei.Value).ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Base of every chip model. Each element owns one instance, which also holds any state the
        /// chip keeps between steps.
        /// </summary>
        private abstract class IC
        {
            /// <summary>
            /// Set by the element from its pin outputs. In this class it is read only for the label
            /// text.
            /// </summary>
            public bool NeedsAnalysis;

            public abstract string Description { get; }
            /// <summary>
            /// The type name without its first two characters: IC7432 gives 7432 and IC741G86 gives
            /// 741G86.
            /// </summary>
            public string Name { get { return GetType().Name.Substring(2); } }
            /// <summary>
            /// Default file name built from Name. IC74832 does not override it, so it gives
            /// ic74832.pdf.
            /// </summary>
            public virtual string DataSheet { get { return "ic" + Name + ".pdf"; } }

            public abstract int NumPins { get; }
            /// <summary>
            /// Default high output level in volts for chips that do not override it.
            /// </summary>
            public virtual double HighOutputVoltage { get { return 3.4; } }

            /// <summary>
            /// Marks each pin's role (Input, Output or IsPower) and may preset values; unmarked
            /// pins are left as they are.
            /// </summary>
            public abstract void SetupPins(Pin[] pins);
            /// <summary>
            /// Only IC74595 overrides this; the other chips keep their fields across reset.
            /// </summary>
            public virtual void Reset()
            { }

            /// <summary>
            /// Reads input pin Values and writes output pin Values for one step; state between
            /// steps lives in the subclass's fields.
            /// </summary>
            public abstract void Execute(Pin[] pins);

            /// <summary>
            /// Bit 0 goes to pin a, through bit 3 on pin d, and higher bits are dropped. For
            /// example, val 6 sets a false, b true, c true and d false, and val 18 shows as 2.
            /// </summary>
            protected static void Write4BitBinary(int val, int a, int b, int c, int d, Pin[] pins)
            {
                pins[a].Value = (val & 1) != 0;
                pins[b].Value = (val & 2) != 0;
                pins[c].Value = (val & 4) != 0;
                pins[d].Value = (val & 8) != 0;
            }

            /// <summary>
            /// Works like Write4BitBinary for three bits: val 5 sets a and c true and b false.
            /// </summary>
            protected static void Write3BitBinary(int val, int a, int b, int c, Pin[] pins)
            {
                pins[a].Value = (val & 1) != 0;
                pins[b].Value = (val & 2) != 0;
                pins[c].Value = (val & 4) != 0;
            }
        }

        private class IC7432 : IC
        {
            public override string Description { get { return "quad 2-input OR gates"; } }
            public override string DataSheet
            {
                get { return "ic7432.pdf"; }
            }

            public override int NumPins { get { return 14; } }

            public override void SetupPins(Pin[] pins)
            {
                // Indices are zero-based into pins. Outputs 1, 3, 8 and 10 each take the OR of one
                // input pair in Execute.
                pins[3].Output = pins[10].Output = pins[8].Output = pins[1].Output = true;
                pins[7].Input = pins[2].Input = pins[13].Input = pins[0].Input = true;
                pins[4].Input = pins[5].Input = pins[11].Input = pins[12].Input = true;
                // Pin 6 is marked as power and held high, and pin 9 as power held low; neither is
                // read as an input.
                pins[6].IsPower = true;
                pins[6].Value = true;
                pins[9].IsPower = true;
                pins[9].Value = false;
            }

            public override void Execute(Pin[] pins)
            {
                pins[3].Value = pins[2].Value || pins[4].Value;
                pins[10].Value = pins[7].Value || pins[11].Value;
                pins[8].Value = pins[12].Value || pins[13].Value;
                pins[1].Value = pins[0].Value || pins[5].Value;
            }
        }

        private class IC7400 : IC
        {
            public override string Description { get { return "quad 2-input NAND gates"; } }
            public override string DataSheet
            {
                get { return "ic7400.pdf"; }
            }

            public override int NumPins { get { return 14; } }
            public override void SetupPins(Pin[] pins)
            {
                // Pins 6 and 7 get no role here.
                pins[2].Output = pins[5].Output = pins[8].Output = pins[11].Output = true;
                pins[1].Input = pins[0].Input = pins[4].Input = pins[3].Input = true;
                pins[9].Input = pins[10].Input = pins[12].Input = pins[13].Input = true;
            }

            public override void Execute(Pin[] pins)
            {
                // Each output is the NAND of the two pins before it for the first two gates and of
                // the two after it for the last two. For example, pins 0 and 1 both high drive pin
                // 2 low.
                pins[2].Value = !(pins[0].Value && pins[1].Value);
                pins[5].Value = !(pins[3].Value && pins[4].Value);
                pins[8].Value = !(pins[9].Value && pins[10].Value);
                pins[11].Value = !(pins[12].Value && pins[13].Value);
            }
        }

        private class IC7410 : IC
        {
            public override string Description { get { return "triple 3-input NAND gates"; } }
            public override string DataSheet
            {
                get { return "ic7410.pdf"; }
            }
            public override int NumPins { get { return 14; } }

            public override void SetupPins(Pin[] pins)
            {
                // Outputs 12, 6 and 8 are each the NAND of three inputs; pins 7 and 9 get no role.
                pins[12].Output = pins[6].Output = pins[8].Output = true;
                pins[0].Input = pins[1].Input = pins[10].Input = true;
                pins[3].Input = pins[13].Input = pins[11].Input = true;
                pins[2].Input = pins[4].Input = pins[5].Input = true;
            }

            public override void Execute(Pin[] pins)
            {
                pins[12].Value = !(pins[0].Value && pins[1].Value && pins[10].Value);
                pins[6].Value = !(pins[3].Value && pins[13].Value && pins[11].Value);
                pins[8].Value = !(pins[2].Value && pins[4].Value && pins[5].Value);
            }
        }

        /// <summary>
        /// Two 4-input OR gates: any high input in a group drives that group's output high.
        /// </summary>
        private class IC744075 : IC
        {
            public override string Description { get { return "4 input OR gate"; } }
            public override string DataSheet
            {
                get { return "ic744075.pdf"; }
            }
            public override int NumPins { get { return 14; } }

            public override void SetupPins(Pin[] pins)
            {
                pins[5].Output = pins[9].Output = true;
            }

            public override void Execute(Pin[] pins)
            {
                pins[5].Value = pins[0].Value || pins[1].Value || pins[2].Value || pins[3].Value;
                pins[9].Value = pins[4].Value || pins[8].Value || pins[10].Value || pins[13].Value;
            }
        }

        private class IC741G32 : IC
        {
            public override string Description { get { return "single 2-input OR gate"; } }
            public override string DataSheet
            {
                get { return "ic741g32.pdf"; }
            }

            /// <summary>
            /// A five-pin package with inputs 0 and 1 and output 2; pins 3 and 4 get no role.
            /// </summary>
            public override int NumPins { get { return 5; } }

            public override void SetupPins(Pin[] pins)
            {
                pins[2].Output = true;
                pins[0].Input = pins[1].Input = true;
            }

            public override void Execute(Pin[] pins)
            {
                pins[2].Value = pins[0].Value || pins[1].Value;
            }
        }

        private class IC74832 : IC
        {
            public override string Description { get { return "5-input OR"; } }

            public override int NumPins { get { return 14; } }

            public override void SetupPins(Pin[] pins)
            {
                pins[8].Output = true;
                pins[0].Input = pins[1].Input = pins[2].Input = pins[3].Input = pins[4].Input = true;
            }

            public override void Execute(Pin[] pins)
            {
                // The non-short-circuit | on bools gives the same result as ||, so pin 8 is high
                // when any of pins 0 to 4 is.
                pins[8].Value = pins[0].Value | pins[1].Value | pins[2].Value | pins[3].Value | pins[4].Value;
            }
        }

        private class IC7450 : IC
        {
            public override string Description { get { return "dual 2-wide, 2-input AND/OR (AND-OR-Invert)"; } }
            public override string DataSheet
            {
                get { return "ic7450.pdf"; }
            }
            public override int NumPins { get { return 14; } }
            public override void SetupPins(Pin[] pins)
            {
                pins[1].Output = pins[7].Output = true;
                pins[9].Input = pins[0].Input = pins[8].Input = pins[13].Input = true;
                pins[10].Input = pins[11].Input = pins[4].Input = pins[5].Input = true;
                // Pin 6 is treated as power and held high.
                pins[6].IsPower = true;
                pins[6].Value = true;
            }

            public override void Execute(Pin[] pins)
            {
                // Each output goes low when either of its AND pairs is fully high. For example,
                // pins 9 and 0 both high drive pin 1 low whatever pins 8 and 13 are.
                pins[1].Value = !((pins[9].Value && pins[0].Value) || (pins[8].Value && pins[13].Value));
                pins[7].Value = !((pins[10].Value && pins[11].Value) || (pins[5].Value && pins[4].Value));
            }
        }

        private class IC7474 : IC
        {
            /// <summary>
            /// Clock levels from the previous Execute. They start false, so a clock already high on
            /// the first call counts as a rising edge.
            /// </summary>
            private bool _lastClk1;
            private bool _lastClk2;
            
            public override string Description { get { return "dual positive-edge-triggered D-type flip flop with active-low asynchronous Set/Reset"; } }
            public override string DataSheet
            {
                get { return "ic7474.pdf"; }
            }
            public override int NumPins { get { return 14; } }

            public override void SetupPins(Pin[] pins)
            {
                pins[5].Output = true;
                pins[9].Output = true;
                pins[6].Output = true;
                pins[8].Output = true;
                pins[4].Input = true;
                pins[0].Input = true;
                pins[12].Input = true;
                pins[2].Input = true;
                pins[1].Input = true;
                pins[3].Input = true;
                pins[11].Input = true;
                pins[13].Input = true;
            }

            /// <summary>
            /// Preset (active low) has the highest priority and sets Q, then clear (active low) clears
            /// it, then a rising clock edge copies D to Q and its inverse to QN. When none of these apply, both outputs keep their
            /// values.
            /// </summary>
            private static void ExecuteDFlipFlop(int pr, int clr, int d, int q, int qn, bool lclk, bool clk, Pin[] pins)
            {
                if (!pins[pr].Value)
                {
                    pins[q].Value = true;
                    pins[qn].Value = false;
                }
                else if (!pins[clr].Value)
                {
                    pins[q].Value = false;
                    pins[qn].Value = true;
                }
                else if (!lclk && clk)
                {
                    pins[q].Value = pins[d].Value;
                    pins[qn].Value = !pins[d].Value;
                }
            }

            public override void Execute(Pin[] pins)
            {
                // First flip-flop: preset pin 1, clear pin 3, D pin 0, Q pin 6, QN pin 8, clock
                // pin 2. Second: preset 4, clear 13, D 12, Q 9, QN 5, clock 11.
                ExecuteDFlipFlop(1, 3, 0, 6, 8, _lastClk1, pins[2].Value, pins);
                ExecuteDFlipFlop(4, 13, 12, 9, 5, _lastClk2, pins[11].Value, pins);

                // Clock levels are stored after both flip-flops run, even when preset or clear
                // held them, so an edge that arrives during preset or clear is not applied later.
                _lastClk1 = pins[2].Value;
                _lastClk2 = pins[11].Value;
            }
        }

        private class IC7404 : IC
        {
            public override string Description { get { return "hex inverters"; } }
            public override string DataSheet
            {
                get { return "ic7404.pdf"; }
            }
            public override int NumPins { get { return 14; } }

            public override void SetupPins(Pin[] pins)
            {
                // Six inverters, each input pin followed by its output pin: 0 to 1, 2 to 3, 4 to
                // 5, 8 to 9, 10 to 11 and 12 to 13.
                pins[1].Output = pins[3].Output = pins[5].Output = pins[9].Output = pins[11].Output = pins[13].Output = true;
                pins[0].Input = pins[2].Input = pins[4].Input = pins[8].Input = pins[10].Input = pins[12].Input = true;
            }

            public override void Execute(Pin[] pins)
            {
                pins[13].Value = !pins[12].Value;
                pins[11].Value = !pins[10].Value;
                pins[9].Value = !pins[8].Value;
                pins[5].Value = !pins[4].Value;
                pins[3].Value = !pins[2].Value;
                pins[1].Value = !pins[0].Value;
            }
        }

        private class IC7414 : IC
        {
            /// <summary>
            /// Switching thresholds in volts, compared with each input pin's Voltage: the first for
            /// a high input, the second for a low one.
            /// </summary>
            private const double VTP = 1.7;
            private const double VTM = 0.9;

            public override string Description { get { return "hex inverter with Schmittâ€”trigger inputs"; } }
            public override string DataSheet
            {
                get { return "ic7414.pdf"; }
            }
            public override int NumPins { get { return 14; } }

            public override void SetupPins(Pin[] pins)
            {
                pins[1].Output = pins[3].Output = pins[5].Output = pins[9].Output = pins[11].Output = pins[13].Output = true;
                pins[0].Input = pins[2].Input = pins[4].Input = pins[8].Input = pins[10].Input = pins[12].Input = true;
            }

            private static void ExecuteSchmittInverter(int a, int y, Pin[] pins)
            {
                // Branches on the input's logic Value, then flips the output only when the voltage
                // crosses the matching threshold. At 1.2 V, for example, neither test passes and
                // the output keeps its last value, which gives the hysteresis.
                if (pins[a].Value)
                {
                    if (pins[a].Voltage > VTP)
                    {
                        pins[y].Value = false;
                    }
                }
                else
                {
                    if (pins[a].Voltage < VTM)
                    {
                        pins[y].Value = true;
                    }
                }
            }

            public override void Execute(Pin[] pins)
            {
                // Uses the same input-to-output pairs as IC7404.
                ExecuteSchmittInverter(12, 13, pins);
                ExecuteSchmittInverter(10, 11, pins);
                ExecuteSchmittInverter(8, 9, pins);
                ExecuteSchmittInverter(4, 5, pins);
                ExecuteSchmittInverter(2, 3, pins);
                ExecuteSchmittInverter(0, 1, pins);
            }
        }

        /// <summary>
        /// Keeps the inverting logic and pins of IC7404 with a 5 V high output.
        /// </summary>
        private class IC7416 : IC7404
        {
            public override string Description { get { return "hex inverter buffers"; } }
            public override string DataSheet
            {
                get { return "ic7416.pdf"; }
            }
            public override double HighOutputVoltage { get { return 5; } }
        }

        /// <summary>
        /// Keeps the IC7404 logic with a 10 V high level.
        /// </summary>
        private class IC7406 : IC7404
        {
            public override string Description { get { return "hex inverter with high-voltage output drivers"; } }
            public override string DataSheet
            {
                get { return "ic7406.pdf"; }
            }
            public override double HighOutputVoltage { get { return 10; } }
        }

        private class IC7407 : IC7404
        {
            public override string Description { get { return "hex buffer drivers with high-voltage output drivers"; } }
            public override string DataSheet
            {
                get { return "ic7407.pdf"; }
            }
            public override double HighOutputVoltage { get { return 10; } }

            /// <summary>
            /// Non-inverting: each output copies its input, in the same pairs as IC7404.
            /// </summary>
            public override void Execute(Pin[] pins)
            {
                pins[13].Value = pins[12].Value;
                pins[11].Value = pins[10].Value;
                pins[9].Value = pins[8].Value;
                pins[5].Value = pins[4].Value;
                pins[3].Value = pins[2].Value;
                pins[1].Value = pins[0].Value;
            }
        }

        /// <summary>
        /// Keeps IC7407's buffer logic with a 5 V high level.
        /// </summary>
        private class IC7417 : IC7407
        {
            public override string Description { get { return "hex buffer drivers with high-voltage output drivers"; } }
            public override string DataSheet
            {
                get { return "ic7417.pdf"; }
            }
            public override double HighOutputVoltage { get { return 5; } }
        }

        private class IC741G86 : IC
        {
            public override string Description { get { return "single 2-input exclusive-OR gate"; } }
            public override string DataSheet
            {
                get { return "ic741G86.pdf"; }
            }

            public override int NumPins { get { return 5; } }

            public override void SetupPins(Pin[] pins)
            {
                // Inputs are pins 1 and 3 and the output is pin 4; pins 0 and 2 get no role.
                pins[4].Output = true;
                pins[3].Input = pins[1].Input = true;
            }

            public override void Execute(Pin[] pins)
            {
                // Exclusive OR: pin 4 is high when exactly one of pins 3 and 1 is high.
                pins[4].Value = (pins[3].Value && !pins[1].Value) || (!pins[3].Value && pins[1].Value);
            }
        }

        private class IC7440 : IC
        {
            public override string Description { get { return "dual 4-input NAND buffers"; } }
            public override string DataSheet
            {
                get { return "ic7440.pdf"; }
            }

            public override int NumPins { get { return 14; } }
            public override void SetupPins(Pin[] pins)
            {
                pins[0].Input = true;
                pins[1].Input = pins[6].Input = true;
                pins[2].Input = pins[5].Input = true;
                pins[3].Input = pins[4].Input = true;
                pins[8].Input = true;
                pins[12].Input = true;
                pins[11].Input = pins[10].Input = true;
                // Pin 13 is marked as power and held high.
                pins[13].IsPower = true;
                pins[7].Output = pins[9].Output = true;
                pins[13].Value = true;
            }

            public override void Execute(Pin[] pins)
            {
                // Pin 9 comes from pins 8, 10, 11 and 12, and pin 7 from pins 3 to 6. Each goes
                // low only when all four of its inputs are high.
                pins[9].Value = !(pins[8].Value && pins[12].Value && pins[11].Value && pins[10].Value);
                pins[7].Value = !(pins[6].Value && pins[5].Value && pins[4].Value && pins[3].Value);
            }
        }

        private class IC7485 : IC
        {
            public override string Description { get { return "4-bit magnitude comparator"; } }
            public override string DataSheet
            {
                get { return "ic7485.pdf"; }
            }
            public override int NumPins { get { return 16; } }

            public override void SetupPins(Pin[] pins)
            {
                pins[3].Input = pins[2].Input = true;
                pins[6].Input = pins[7].Input = pins[9].Input = pins[10].Input = true;
                pins[13].Input = pins[14].Input = pins[15].Input = pins[0].Input = true;
                pins[11].Input = true;
                pins[4].Output = pins[1].Output = pins[12].Output = true;
                pins[5].Input = true;
                pins[4].Value = true;
                pins[11].Value = true;
            }

            public override void Execute(Pin[] pins)
            {
                // The three results start from the cascade inputs on pins 2, 3 and 5, which
                // decide only when the two words are equal.
                bool agtb = pins[2].Value;
                bool altb = pins[3].Value;
                bool aeqb = pins[5].Value;
                // Word A comes from pins 10, 9, 7 and 6 (weights 8, 4, 2, 1) and word B from pins
                // 15, 14, 13 and 0.
                int a = (pins[10].Value ? 8 : 0) | (pins[9].Value ? 4 : 0) | (pins[7].Value ? 2 : 0) | (pins[6].Value ? 1 : 0);
                int b = (pins[15].Value ? 8 : 0) | (pins[14].Value ? 4 : 0) | (pins[13].Value ? 2 : 0) | (pins[0].Value ? 1 : 0);
                // For example, A = 5 and B = 3 gives greater-than true and the other two false.
                // With equal words, the cascade inputs pass through unchanged.
                if (a != b)
                {
                    agtb = a > b;
                    altb = a < b;
                    aeqb = false;
                }

                // Pin 11 gates all three results: when it is low, every output is low. Pins 4 and
                // 11 start high from SetupPins.
                pins[4].Value = aeqb && pins[11].Value;
                pins[1].Value = agtb && pins[11].Value;
                pins[12].Value = altb && pins[11].Value;
            }
        }

        /// <summary>
        /// A flip-flop acting on the falling clock edge: J and K both high toggle Q, exactly one
        /// high copies J into Q, and both low hold it.
        /// </summary>
        private class JK
        {
            /// <summary>
            /// Public so IC7493 can clear it directly.
            /// </summary>
            public bool Q;
            /// <summary>
            /// Starts false, so the first call never sees a falling edge.
            /// </summary>
            private bool _lastClock;

            public void Execute(bool nextClock, bool j, bool k)
            {
                if (_lastClock && !nextClock) // falling edge
                {
                    if (j && k)
                    {
                        Q = !Q;
                    }
                    else if (j != k)
                    {
                        Q = j;
                    }
                }
                _lastClock = nextClock;
            }
        }

        /// <summary>
        /// Four JK stages in a ripple chain. Each later stage is clocked by the previous stage's Q,
        /// so it toggles when that Q falls from true to false.
        /// </summary>
        private class IC7493 : IC
        {
            private JK _a;
            private JK _b;
            private JK _c;
            private JK _d;

            // 4-bit binary counter
            public override string Description { get { return "4-bit ripple-carry binary counter"; } }
            public override string DataSheet
            {
                get { return "ic7493.pdf"; }
            }
            public override int NumPins { get { return 14; } }

            public override void SetupPins(Pin[] pins)
            {
                // The stages are created here, so Execute needs SetupPins to have run first.
                _a = new JK();
                _b = new JK();
                _c = new JK();
                _d = new JK();
                pins[0].Input = pins[2].Input = pins[3].Input = true;
                pins[12].Input = pins[1].Input = true;
                pins[9].Input = pins[8].Input = pins[11].Input = pins[10].Input = true;
                pins[4].Output = pins[5].Output = pins[6].Output = pins[7].Output = true;
                // Pin 5, which shows the first stage, starts high while the stage itself starts
                // false; the first Execute overwrites it.
                pins[5].Value = true;
            }

            public override void Execute(Pin[] pins)
            {
                bool clear1 = pins[2].Value;
                bool clear2 = pins[3].Value;
                bool jk1 = pins[12].Value;
                // Pin 12 serves as J and K for the first two stages and pin 1 for the last two; a
                // low level holds those stages.
                bool jk2 = pins[1].Value;
                // A clear takes effect when both clear pins are high. It forces all four stages to
                // false before any clocking in this step.
                if (clear1 && clear2)
                    _a.Q = _b.Q = _c.Q = _d.Q = false;

                // first half
                _a.Execute(pins[0].Value, jk1, jk1);
                // Stage b sees stage a's Q already updated in this call, so a carry ripples
                // through every stage in one Execute. For example, with a and b both true and jk1
                // high, a falling clock on pin 0 turns a false; that is a falling edge for b,
                // which also turns false.
                _b.Execute(_a.Q, jk1, jk1);
                pins[5].Value = _a.Q;
                pins[6].Value = _b.Q;

                // second half
                _c.Execute(_b.Q, jk2, jk2);
                // The third stage is clocked by b's Q, so the two halves form one 4-bit chain: a
                // on pin 5, b on pin 6, c on pin 4 and d on pin 7.
                _d.Execute(_c.Q, jk2, jk2);
                pins[4].Value = _c.Q;
                pins[7].Value = _d.Q;
            }
        }

        /// <summary>
        /// Decodes a 4-bit input to one of ten active-low outputs.
        /// </summary>
        private class IC744002 : IC // also used for sn7442 14-pin version
        {
            public override string Description { get { return "dual 4-line to 10-line decoder/driver"; } }
            public override string DataSheet
            {
                get { return "ic744002.pdf"; }
            }
            public override int NumPins { get { return 14; } }
            public override void SetupPins(Pin[] pins)
            {
                pins[0].Input = true;
                pins[9].Input = true;
                pins[10].Input = true;
                pins[11].Input = true;
                pins[1].Output = pins[2].Output = pins[3].Output = pins[12].Output = pins[13].Output = true;
                pins[4].Output = true;
                pins[5].Output = true;
                pins[6].Output = true;
                pins[7].Output = true;
                pins[8].Output = true;
            }

            public override void Execute(Pin[] pins)
            {
                // Bits come from pin 0 (8), pin 9 (4), pin 10 (2) and pin 11 (1). Values 10 to 15
                // match no output, so all ten stay high.
                int input = (pins[0].Value ? 8 : 0) | (pins[9].Value ? 4 : 0) |
                            (pins[10].Value ? 2 : 0) | (pins[11].Value ? 1 : 0);

                for (int i = 0; i < 10; i++)
                {
                    // For example, input 3 selects index 3, so pin 4 goes low and the rest go
                    // high.
                    bool isSelected = (i == input);
                    // Maps output index i to a pin: 0–7 go to pins 1–8, 8 to pin 12 and 9 to pin 13.
                    // The selected output is driven low and all others high.
                    pins[i < 8 ? (1 + i) : (i + 4)].Value = !isSelected;
                }
            }
        }

        /// <summary>
        /// Uses the same counting logic as IC74393; only the datasheet name differs.
        /// </summary>
        private class IC7468 : IC74393
        { // for (sn)74393 14-pin versions
            public override string DataSheet
            {
                get { return "ic7468.pdf"; }
            }
        }

        /// <summary>
        /// Uses the same counting logic as IC74393; only the datasheet name differs.
        /// </summary>
        private class IC7469 : IC74393
        { // for (sn)74393 14-pin versions
            public override string DataSheet
            {
                get { return "ic7469.pdf"; }
            }
        }

        private class IC74393 : IC
        {
            /// <summary>
            /// Counts stay in 0 to 15 because &amp; 0xF wraps 15 + 1 to 0.
            /// </summary>
            private int _count1;
            private int _count2;
            private bool _lastCp1;
            private bool _lastCp2;

            // dual synchronous 4-bit up count
            public override string Description { get { return "dual synchronous 4-bit up count"; } }
            public override string DataSheet
            {
                get { return "ic74393.pdf"; }
            }
            public override int NumPins { get { return 14; } }
            public override void SetupPins(Pin[] pins)
            {
                pins[0].Input = pins[3].Input = true;
                pins[13].Input = true;
                pins[1].Input = pins[2].Input = true;
                pins[12].Input = true;
                pins[4].Output = pins[5].Output = pins[6].Output = pins[7].Output = true;
                pins[9].Output = pins[8].Output = pins[10].Output = pins[11].Output = true;
            }

            public override void Execute(Pin[] pins)
            {
                // A high pin 3 holds counter 1 at zero and leaves _lastCp1 unchanged while it is
                // held.
                if (pins[3].Value)
                    _count1 = 0;
                else
                {
                    // Counts on a high-to-low change of pin 2 while pin 1 is low. For example, a
                    // count of 7 with pin 2 falling and pin 1 low becomes 8.
                    if (_lastCp1 && !pins[2].Value && !pins[1].Value) // falling edge
                        _count1 = (_count1 + 1) & 0xF;
                    _lastCp1 = pins[2].Value;
                }
                // Counter 1's bit 0 goes to pin 7, through bit 3 on pin 4.
                Write4BitBinary(_count1, 7, 6, 5, 4, pins);

                // Counter 2 follows the same rules with clear pin 13, clock pin 12 and gate pin 0;
                // its bits 0 to 3 go to pins 8 to 11.
                if (pins[13].Value)
                    _count2 = 0;
                else
                {
                    if (_lastCp2 && !pins[12].Value && !pins[0].Value) // falling edge
                        _count2 = (_count2 + 1) & 0xF;
                    _lastCp2 = pins[12].Value;
                }
                Write4BitBinary(_count2, 8, 9, 10, 11, pins);
            }
        }

        private class IC74595 : IC
        {
            /// <summary>
            /// Shift stages; _qs holds the output latches copied from them.
            /// </summary>
            private bool[] _q;
            private bool[] _qs;
            private bool _lastShcp;
            private bool _lastStcp;

            // 8-bit serial in, serial or parallel out shift register with output latches
            public override string Description { get { return "8-bit serial in, serial or parallel out shift register with output latches"; } }
            public override string DataSheet
            {
                get { return "ic74595.pdf"; }
            }
            public override int NumPins { get { return 16; } }
            public override void SetupPins(Pin[] pins)
            {
                pins[14].Input = true;
                pins[10].Input = true;
                pins[11].Input = true;
                pins[12].Input = true;
                pins[13].Input = true;

                pins[9].Output = pins[15].Output = pins[7].Output = pins[6].Output = pins[5].Output = pins[4].Output = pins[3].Output = pins[2].Output = pins[1].Output = pins[0].Output = true;
                // Reset allocates both arrays, so Execute needs SetupPins or Reset to have run
                // first.
                Reset();
            }

            public override void Reset()
            {
                _q = new[] { false, false, false, false, false, false, false, false };
                _qs = new[] { false, false, false, false, false, false, false, false };
            }

            public override void Execute(Pin[] pins)
            {
                bool ds = pins[14].Value;
                bool shcp = pins[11].Value;
                bool stcp = pins[12].Value;

                // A high pin 13 clears the shift stages before any shift in the same call; the
                // latches are untouched.
                if (pins[13].Value)
                    Array.Clear(_q, 0, 8);

                if (!_lastShcp && shcp) // rising edge on shcp
                {
                    // Array.Copy handles the overlap as if the source were copied first. Each
                    // stage takes the old value of the one below, the old stage 7 is dropped, and
                    // pin 14's level enters stage 0.
                    Array.Copy(_q, 0, _q, 1, 7);
                    _q[0] = ds;
                }

                // Latching comes after shifting, so when both clocks rise in the same call the
                // freshly shifted bits are latched.
                if (!_lastStcp && stcp) // rising edge on stcp
                {
                    for (int i = 0; i < 8; i++)
                    {
                        _qs[i] = _q[i];
                    }
                }

                for (int i = 0; i < 8; i++)
                {
                    // Latch i shows on pin i. Pin 10 acts as an output enable gate.
                    pins[i].Value = _qs[i] && pins[10].Value;
                }

                // Pins 9 and 15 both carry stage 7 straight from the shift stages, not from the
                // latches, and pin 10 does not gate them.
                pins[9].Value = _q[7];
                pins[15].Value = _q[7];

                // Edge memories are stored last, so the next call compares against this call's
                // clock levels.
                _lastStcp = stcp;
                _lastShcp = shcp;
            }
        }

        private class IC741G02 : IC
        {
            public override string Description { get { return "single 2-input NOR gate"; } }
            public override string DataSheet
            {
                get { return "ic741g02.pdf"; }
            }
            public override int NumPins { get { return 5; } }

            public override void SetupPins(Pin[] pins)
            {
                // The chained assignment sets all three flags true: the output on pin 2 and the
                // inputs on pins 3 and 4.
                pins[2].Output = pins[4].Input = pins[3].Input = true;
            }

            public override void Execute(Pin[] pins)
            {
                pins[2].Value = !(pins[3].Value || pins[4].Value);
            }
        }

        private class IC7430 : IC
        {
            // 8-input NAND
            public override string Description { get { return "8-input NAND gate"; } }
            public override string DataSheet
            {
                get { return "ic7430.pdf"; }
            }
            public override int NumPins { get { return 14; } }
            public override void SetupPins(Pin[] pins)
            {
                pins[12].Input = pins[11].Input = pins[10].Input = pins[9].Input = true;
                pins[8].Input = pins[7].Input = pins[6].Input = pins[5].Input = true;
                // Pin 4 goes low only when all eight of pins 5 to 12 are high.
                pins[4].Output = true;
            }

            public override void Execute(Pin[] pins)
            {
                pins[4].Value = !(pins[12].Value && pins[11].Value && pins[10].Value && pins[9].Value &&
                                  pins[8].Value && pins[7].Value && pins[6].Value && pins[5].Value);
            }
        }

        private class IC7408 : IC
        {
            // quad 2-input AND
            public override string Description { get { return "quad 2-input AND gate"; } }
            public override string DataSheet
            {
                get { return "ic7408.pdf"; }
            }
            public override int NumPins { get { return 14; } }
            public override void SetupPins(Pin[] pins)
            {
                pins[0].Input = pins[3].Input = true;
                pins[1].Input = pins[4].Input = true;
                pins[9].Input = pins[12].Input = true;
                pins[10].Input = pins[13].Input = true;

                // Four AND gates: pins 0 and 1 to pin 2, 3 and 4 to pin 5, 9 and 10 to pin 8, and
                // 12 and 13 to pin 11.
                pins[8].Output = pins[11].Output = pins[5].Output = pins[2].Output = true;
            }

            public override void Execute(Pin[] pins)
            {
                pins[2].Value = pins[0].Value && pins[1].Value;
                pins[5].Value = pins[3].Value && pins[4].Value;
                pins[8].Value = pins[9].Value && pins[10].Value;
                pins[11].Value = pins[12].Value && pins[13].Value;
            }
        }

        /// <summary>
        /// Reuses IC7408's pin roles and inverts each gate to NAND.
        /// </summary>
        private class IC7438 : IC7408
        {
            // quad 2-input NAND buffer with open collector/drain
            public override string Description { get { return "quad 2-input NAND buffer with open collector/drain"; } }
            public override string DataSheet
            {
                get { return "ic7438.pdf"; }
            }
            public override int NumPins { get { return 14; } }

            public override void Execute(Pin[] pins)
            {
                pins[2].Value = !(pins[0].Value && pins[1].Value);
                pins[5].Value = !(pins[3].Value && pins[4].Value);
                pins[8].Value = !(pins[9].Value && pins[10].Value);
                pins[11].Value = !(pins[12].Value && pins[13].Value);
            }
        }

        /// <summary>
        /// Keeps IC7438's pin roles and NAND logic; only the description and datasheet name differ.
        /// </summary>
        private class IC7437 : IC7438
        {
            // quad 2-input NAND buffer with open collector/drain
            public override string Description { get { return "quad 2-input AND buffer with open collector/drain"; } }
            public override string DataSheet
            {
                get { return "ic7437.pdf"; }
            }
        }

        private class IC7402 : IC
        {
            public override string Description { get { return "quad NOR gate"; } }
            public override string DataSheet
            {
                get { return "ic7402.pdf"; }
            }
            public override int NumPins { get { return 14; } }
            public override void SetupPins(Pin[] pins)
            {
                // Outputs 2, 5, 8 and 11 are each the NOR of the pair of pins before them (first
                // two gates) or after them (last two).
                pins[2].Output = true;
                pins[5].Output = true;
                pins[8].Output = true;
                pins[11].Output = true;

                pins[1].Input = pins[12].Input = true;
                pins[0].Input = pins[13].Input = true;
                pins[3].Input = pins[10].Input = true;
                pins[4].Input = pins[9].Input = true;
            }

            public override void Execute(Pin[] pins)
            {
                pins[2].Value = !(pins[0].Value || pins[1].Value);
                pins[5].Value = !(pins[3].Value || pins[4].Value);
                pins[8].Value = !(pins[9].Value || pins[10].Value);
                pins[11].Value = !(pins[12].Value || pins[13].Value);
            }
        }

        private class IC7486 : IC
        {
            public override string Description { get { return "quad 2-input exclusive-OR gates"; } }
            public override string DataSheet
            {
                get { return "ic7486.pdf"; }
            }
            public override int NumPins { get { return 14; } }
            public override void SetupPins(Pin[] pins)
            {
                pins[1].Input = pins[2].Input = pins[4].Input = pins[5].Input = true;
                pins[8].Input = pins[10].Input = pins[11].Input = true;
                pins[12].Input = pins[13].Input = true;
                pins[0].Output = pins[3].Output = pins[6].Output = pins[7].Output = true;
            }

            public override void Execute(Pin[] pins)
            {
                int i;
                // Covers the first two gates: i = 0 gives inputs 1 and 2 with output 3, and i = 1
                // gives inputs 4 and 5 with output 6.
                for (i = 0; i < 2; i++)
                {
                    int a = 1 + i * 3;
                    int b = a + 1;
                    int y = 3 + i * 3;
                    pins[y].Value = (pins[a].Value && !pins[b].Value) || (!pins[a].Value && pins[b].Value);
                }

                // The other two gates are written out: pins 8 and 10 drive pin 0, and pins 11 and
                // 12 drive pin 7.
                pins[0].Value = (pins[8].Value && !pins[10].Value) || (!pins[8].Value && pins[10].Value);
                pins[7].Value = (pins[11].Value && !pins[12].Value) || (!pins[11].Value && pins[12].Value);
            }
        }

        private class IC74148 : IC
        {
            public override string Description { get { return "8 to 3 priority encoder"; } }
            public override int NumPins { get { return 16; } }
            public override string DataSheet
            {
                get { return "ic74148.pdf"; }
            }
            public override void SetupPins(Pin[] pins)
            {
                pins[0].Input = true;
                pins[8].Input = true;
                pins[7].Input = true;
                pins[6].Input = true;
                pins[5].Input = true;
                pins[4].Input = true;
                pins[3].Input = true;
                pins[2].Input = true;
                pins[1].Input = true;

                pins[9].Output = true;
                pins[11].Output = true;
                pins[12].Output = true;
                pins[13].Output = true;
                pins[14].Output = true;
            }

            public override void Execute(Pin[] pins)
            {
                // Pin 0 is an active-low enable: when high, it forces pins 9 to 14 high and skips
                // encoding.
                bool en = pins[0].Value;

                int i;
                if (en)
                {
                    for (i = 0; i < 6; i++)
                        pins[9 + i].Value = true;
                    return;
                }

                // Scans inputs 7 down to 0 (pins 1 to 8) and stops at the first low one. When no
                // input is low, i ends at -1.
                for (i = 7; i >= 0; i--)
                {
                    // Input n is read from pin 8 - n, so input 7 is pin 1 and input 0 is pin 8.
                    if (!pins[8 - i].Value)
                        break;
                }

                // The encoded value is input i inverted, all ones when no input is low.
                int encoded = i < 0 ? 7 : 7 - i;
                // For example, if inputs 7 to 3 are high and input 2 (pin 6) is low, i is 2 and
                // encoded is 5. Pins 13 and 11 go high, pin 12 low, pin 14 low and pin 9 high.
                // With no low input, pin 14 goes high and pin 9 low.
                pins[14].Value = i < 0;
                Write3BitBinary(encoded, 13, 12, 11, pins);
                pins[9].Value = i >= 0;
            }
        }

        private class IC74153 : IC
        {
            public override string Description { get { return "dual 4-line-to-1-line data selector/multiplexer"; } }
            public override string DataSheet
            {
                get { return "ic74153.pdf"; }
            }
            public override int NumPins { get { return 16; } }

            public override void SetupPins(Pin[] pins)
            {
                pins[15].Output = true; // Z
                pins[7].Output = true; // Z
                pins[0].Input = true; // E (inverted)
                pins[8].Input = true; // E (inverted)
                pins[14].Input = true; // S1
                pins[1].Input = true; // S0
                pins[13].Input = true; // I3
                pins[12].Input = true; // I2
                pins[11].Input = true; // I1
                pins[10].Input = true; // I0
                pins[6].Input = true; // I0
                pins[5].Input = true; // I1
                pins[4].Input = true; // I2
                pins[3].Input = true; // I3
            }

            /// <summary>
            /// When the enable pin is high the output is low. Otherwise the select pins choose one of
            /// the four inputs, so with both selects low the output is read from i0.
            /// </summary>
            private static void ExecuteMultiplexer4(int s0, int s1, int e, int i0, int i1, int i2, int i3, int z, Pin[] pins)
            {
                if (pins[e].Value)
                {
                    pins[z].Value = false;
                    return;
                }

                // The select index comes from S0 (weight 1) and S1 (weight 2); S0 high with S1 low
                // gives 1, which reads i1.
                int x = (pins[s0].Value ? 1 : 0) + (pins[s1].Value ? 2 : 0);
                pins[z].Value = pins[new[] { i0, i1, i2, i3 }[x]].Value;
            }

            public override void Execute(Pin[] pins)
            {
                // Both halves share select pins 1 and 14. The first uses enable pin 0, inputs 10
                // to 13 and output 15; the second uses enable pin 8, inputs 6, 5, 4, 3 and output
                // 7.
                ExecuteMultiplexer4(1, 14, 0, 10, 11, 12, 13, 15, pins);
                ExecuteMultiplexer4(1, 14, 8, 6, 5, 4, 3, 7, pins);
            }
        }

        private class IC74154 : IC
        {
            public override string Description { get { return "4-to-16 line decoder/demultiplexers"; } }
            public override string DataSheet
            {
                get { return "74HC_154.pdf"; }
            }
            public override int NumPins { get { return 24; } }
            public override void SetupPins(Pin[] pins)
            {
                pins[11].Input = pins[10].Input = pins[9].Input = pins[8].Input = true;
                pins[23].Input = pins[22].Input = true;
                // Pin 12 is marked as power and held high.
                pins[12].IsPower = true;
                pins[12].Value = true;

                // Marks sixteen outputs, using the same index mapping as Execute.
                for (int i = 0; i < 16; i++)
                    pins[i < 8 ? i : 5 + i].Output = true;
            }

            public override void Execute(Pin[] pins)
            {
                // The chip is enabled when both enables, pins 22 and 23, are low.
                var enabled = !pins[23].Value && !pins[22].Value;

                // Select bits come from pin 8 (8), pin 11 (4), pin 10 (2) and pin 9 (1).
                var val = (pins[8].Value ? 8 : 0) | (pins[11].Value ? 4 : 0) |
                          (pins[10].Value ? 2 : 0) | (pins[9].Value ? 1 : 0);

                for (int i = 0; i < 16; i++)
                {
                    // When disabled, every output is high; when enabled, only the selected one is
                    // low. For example, val 10 pulls pin 15 low.
                    var isSelected = (i == val);
                    // Maps output i to a pin: 0–7 go to pins 0–7 and 8–15 to pins 13–20.
                    pins[i < 8 ? i : 5 + i].Value = !enabled || !isSelected;
                }
            }
        }

        private class IC74157 : IC
        {
            public override string Description { get { return "quad 2-line-to-1-line data selector/multiplexer"; } }
            public override string DataSheet
            {
                get { return "ic74157.pdf"; }
            }
            public override int NumPins { get { return 16; } }
            public override void SetupPins(Pin[] pins)
            {
                pins[11].Input = true; // S
                pins[14].Input = true; // E
                pins[7].Input = true; // A0
                pins[9].Input = true; // B0
                pins[6].Input = true; // A1
                pins[10].Input = true; // B1
                pins[2].Input = true; // A2
                pins[12].Input = true; // B2
                pins[1].Input = true; // A3
                pins[13].Input = true; // B3

                pins[4].Output = true; // Y0
                pins[5].Output = true; // Y1
                pins[3].Output = true; // Y2
                pins[0].Output = true; // Y3
            }

            /// <summary>
            /// A high enable pin forces the output low; otherwise a high select passes b and a low
            /// one passes a.
            /// </summary>
            private static void ExecuteMultiplexer2(int s, int e, int a, int b, int y, Pin[] pins)
            {
                if (pins[e].Value)
                    pins[y].Value = false;

                else if (pins[s].Value)
                    pins[y].Value = pins[b].Value;
                else
                    pins[y].Value = pins[a].Value;
            }

            public override void Execute(Pin[] pins)
            {
                // All four channels share select pin 11 and enable pin 14.
                ExecuteMultiplexer2(11, 14, 7, 9, 4, pins);
                ExecuteMultiplexer2(11, 14, 6, 10, 5, pins);
                ExecuteMultiplexer2(11, 14, 2, 12, 3, pins);
                ExecuteMultiplexer2(11, 14, 1, 13, 0, pins);
            }
        }

        private class IC74163 : IC
        {
            private bool _lastCp;
            private int _count;

            public override string Description { get { return "sync presettable binary 4-bit counter"; } }
            public override string DataSheet
            {
                get { return "ic74163.pdf"; }
            }
            public override int NumPins { get { return 16; } }
            public override void SetupPins(Pin[] pins)
            {
                pins[0].Input = true; // mr (active low)
                pins[1].Input = true; // cp
                pins[2].Input = true; // e
                pins[3].Input = true; // d
                pins[4].Input = true; // c
                pins[5].Input = true; // b
                pins[6].Input = true; // a
                pins[7].Input = true; // pe (active low)
                pins[8].Input = true; // gnd
                pins[9].Input = true; // ep (active low)

                pins[15].Output = true; // TC
                pins[14].Output = true; // QD
                pins[13].Output = true; // QC
                pins[12].Output = true; // QB
                pins[11].Output = true; // QA

                // Pin 0 starts high, so the reset is not held active.
                pins[0].Value = true;
            }

            public override void Execute(Pin[] pins)
            {
                bool mr = pins[0].Value; // active low
                // True only on a low-to-high change of pin 1 since the previous call.
                bool cp = pins[1].Value && !_lastCp;
                bool e = pins[2].Value;
                bool d = pins[3].Value;
                bool c = pins[4].Value;
                bool b = pins[5].Value;
                bool a = pins[6].Value;
                bool pe = pins[7].Value; // active low
                bool ep = pins[9].Value; // active low

                // Wraps a count left at 16 by the previous increment back to 0; Write4BitBinary
                // already showed it as 0.
                _count &= 0xF;

                if (cp)
                {
                    // On a rising edge it counts only when pins 2 and 9 are both high. A low pin 7
                    // then loads pins 3 to 6 in place of the count: d, c, b, a = 1, 0, 1, 0 loads
                    // 10.
                    if (e && ep)
                        _count++;
                    if (!pe)
                    {
                        _count = (d ? 8 : 0) | (c ? 4 : 0) | (b ? 2 : 0) | (a ? 1 : 0);
                        _count &= 0xF;
                    }
                    // Master reset is synchronous too, and wins over both.
                    if (!mr)
                        _count = 0;
                }

                _lastCp = pins[1].Value;
                Write4BitBinary(_count, 11, 12, 13, 14, pins);

                // Pin 15 goes high at count 15 while both count enables are high.
                pins[15].Value = _count == 15 && ep && e;
            }
        }

        private class IC74164 : IC
        {
            private bool _lastCp;

            public override string Description { get { return "parallel output 8-bit serial in shift registers"; } }
            public override string DataSheet
            {
                get { return "ic74164.pdf"; }
            }
            public override int NumPins { get { return 14; } }
            public override void SetupPins(Pin[] pins)
            {
                pins[0].Input = true; // a
                pins[1].Input = true; // b
                pins[2].Input = true; // c (active low -- inverted later)
                pins[8].Input = true; // cp
                pins[10].Input = true; // mr (active low)
                pins[6].Input = true; // gnd

                pins[3].Output = true; // qd
                pins[4].Output = true; // qc
                pins[5].Output = true; // qb
                pins[13].Output = true; // qh
                pins[12].Output = true; // qg
                pins[11].Output = true; // qf
                pins[9].Output = true; // qe
                pins[7].Output = true; // qa
            }

            private readonly bool[] _q = new bool[8];

            public override void Execute(Pin[] pins)
            {
                bool a = pins[0].Value;
                bool b = pins[1].Value;
                // Pin 2 is inverted here, so the serial bit is 1 only when pins 0 and 1 are high
                // and pin 2 is low.
                bool c = !pins[2].Value; // low
                bool cp = pins[8].Value;
                bool mr = pins[10].Value; // active low

                // A low pin 10 clears all stages before any shift in the same call.
                if (!mr)
                    Array.Clear(_q, 0, 8); // Q7-Q0 = 0

                if (!_lastCp && cp) // rising edge
                {
                    // Shifts on the rising edge of pin 8: each stage takes the old value of the
                    // one below, and stage 7's old value is lost.
                    Array.Copy(_q, 0, _q, 1, 7);
                    _q[0] = a && c && b;
                }

                for (int i = 0; i < 8; i++)
                {
                    // Maps stage 7 - i to a pin: qh, qg, qf, qe on pins 13, 12, 11, 9, then qd, qc,
                    // qb, qa on pins 3, 4, 5, 7.
                    pins[new[] { 13, 12, 11, 9, 3, 4, 5, 7 }[i]].Value = _q[7 - i];
                }

                // Stored after shifting, so the next call sees this call's clock level.
                _lastCp = cp;
            }
        }

        private class IC74166 : IC
        {
            public override string Description { get { return "8-bit parallel/serial-in serial-out shift registers"; } }
            public override string DataSheet
            {
                get { return "ic74166.pdf"; }
            }
            public override int NumPins { get { return 16; } }
            public override void SetupPins(Pin[] pins)
            {
                pins[1].Input = pins[6].Input = true; // parallel inputs
                pins[4].Input = pins[5].Input = pins[11].Input = pins[12].Input = true; // parallel inputs (4, 5), si (serial in, 11), unused (12)
                pins[9].Input = true; // cpi
                pins[10].Input = true; // cpii
                pins[13].Input = true; // ce (inhibit clock when high)
                pins[14].Input = true; // pe (active low)
                pins[15].Input = true; // cl (clear active low)
                pins[8].Input = true; // parallel input of stage 7

                pins[7].Output = true; // qh
                pins[0].Input = pins[2].Input = pins[3].Input = true; // parallel inputs
                pins[15].Value = true; // cl high (non-clear state)
                pins[14].Value = true; // high (for pe low which is inactive)
                pins[13].Value = true; // high (ce high which is inhibit state - see 74166.png)
            }

            private bool _lastCp1;
            private bool _lastCp2;
            private bool[] _q = new[] { false, false, false, false, false, false, false, false };

            public override void Execute(Pin[] pins)
            {
                bool pe = pins[14].Value;
                // Rising-edge flags for the two clock pins, computed before the inhibit is
                // applied.
                bool cpi = pins[9].Value && !_lastCp1;
                bool cpii = pins[10].Value && !_lastCp2;
                bool ce = pins[13].Value;
                bool cl = pins[15].Value;

                if (!cl)
                    Array.Clear(_q, 0, 8);

                // A high pin 13 blocks only the first clock; pin 10 can still shift.
                if (ce)
                    cpi = false;

                // A low pin 14 loads all eight stages from the parallel pins; a clock edge in the
                // same call then shifts the loaded value once.
                if (pe == false)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        // Maps stage i to a pin: 0–6 go to pins 0–6 and 7 to pin 8.
                        _q[i] = pins[i < 7 ? i : 8].Value;
                    }
                }

                if (cpi || cpii) // rising edge on cpi/cpii
                {
                    Array.Copy(_q, 0, _q, 1, 7);
                    // Pin 11 is the serial input and enters stage 0.
                    _q[0] = pins[11].Value;
                }

                // Only stage 7 is visible, on pin 7.
                pins[7].Value = _q[7];

                // Raw pin levels are stored, so an edge that was inhibited is not replayed later.
                _lastCp1 = pins[9].Value;
                _lastCp2 = pins[10].Value;
            }
        }

        private class IC74175 : IC
        {
            public override string Description { get { return "quad D-type flip flop with reset"; } }
            public override string DataSheet
            {
                get { return "ic74175.pdf"; }
            }
            public override int NumPins { get { return 16; } }
            public override void SetupPins(Pin[] pins)
            {
                pins[1].Input = pins[5].Input = pins[9].Input = pins[13].Input = true; // d
                pins[8].Input = true; // (not) mr
                pins[7].Input = true; // gnd
                pins[0].Input = true; // cp

                pins[2].Output = pins[4].Output = pins[10].Output = pins[12].Output = true; // q
                pins[3].Output = pins[6].Output = pins[11].Output = pins[14].Output = true; // (not) q
            }

            private bool _lastCp;

            private static void ExecuteDFlipFlop(int d, int q, int qn, Pin[] pins)
            {
                // Copies D to Q and its inverse to QN. The pins keep these values until the next
                // clock edge or reset.
                pins[qn].Value = !pins[d].Value;
                pins[q].Value = pins[d].Value;
            }

            public override void Execute(Pin[] pins)
            {
                bool cp = pins[0].Value;
                bool mr = pins[8].Value;

                // A low reset clears the flip-flops and holds them clear.
                if (!mr)
                {
                    pins[2].Value = pins[4].Value = pins[10].Value = pins[12].Value = false;
                    pins[3].Value = pins[6].Value = pins[11].Value = pins[14].Value = true;
                }
                else if (cp && !_lastCp)
                {
                    // On a rising edge of pin 0, the four flip-flops copy pins 1, 5, 9 and 13 to
                    // pins 2, 4, 10 and 12, and their inverses to pins 3, 6, 11 and 14.
                    ExecuteDFlipFlop(1, 2, 3, pins);
                    ExecuteDFlipFlop(5, 4, 6, pins);
                    ExecuteDFlipFlop(9, 10, 11, pins);
                    ExecuteDFlipFlop(13, 12, 14, pins);
                }

                // Stored even while reset is low, so an edge seen during reset is not applied
                // afterwards.
                _lastCp = cp;
            }
        }

        private class IC74283 : IC
        {
            // 4-bit full adder
            public override string Description { get { return "4-bit binary full adder"; } }
            public override string DataSheet
            {
                get { return "ic74283.pdf"; }
            }
            public override int NumPins { get { return 16; } }
            public override void SetupPins(Pin[] pins)
            {
                pins[7].Input = true; // c0
                pins[5].Input = true; // a0
                pins[3].Input = true; // b0
                pins[6].Input = true; // a1
                pins[2].Input = true; // b1
                pins[14].Input = true; // a2
                pins[11].Input = true; // b2
                pins[15].Input = true; // a3
                pins[10].Input = true; // b3

                pins[4].Output = true; // s0
                pins[1].Output = true; // s1
                pins[13].Output = true; // s2
                pins[12].Output = true; // s3
                pins[9].Output = true; // c4
            }

            public override void Execute(Pin[] pins)
            {
                int a = (pins[5].Value ? 1 : 0) | (pins[6].Value ? 2 : 0) | (pins[14].Value ? 4 : 0) | (pins[15].Value ? 8 : 0);
                int b = (pins[3].Value ? 1 : 0) | (pins[2].Value ? 2 : 0) | (pins[11].Value ? 4 : 0) | (pins[10].Value ? 8 : 0);
                // The sum runs from 0 to 31. For example, A = 9, B = 8 and carry-in high give 18:
                // the sum pins show 2 (only pin 1 high), and bit 4 drives carry-out on pin 9 high.
                int c = a + b + (pins[7].Value ? 1 : 0);

                Write4BitBinary(c, 4, 1, 13, 12, pins);
                pins[9].Value = (c & 0x10) != 0;
            }
        }
    }
}
