/*
 * Two static tables are filled once by the static constructor. dumpTypes maps a type code to a
 * constructor for reading, and _dumpCodes maps an element class to its code for writing. ReadDump
 * parses a dump one line at a time under _listLock. A "$" line sets the time step, an "o" line
 * becomes a scope, and any other line becomes an element built from its code, four coordinates,
 * flags and whatever trailing tokens its constructor reads itself. DumpCircuit takes the same lock
 * and writes those three kinds of line back, elements before scopes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Circuit.Elements;

namespace Circuit {
    /// <summary>
    /// Reading and writing the circuit's text dump: a "$" line with the time step, a line per
    /// element (type code, x y x2 y2 flags, its own values) and, with scopes, an "o" line per scope.
    /// </summary>
    public partial class CirSim {
        /// <summary>
        /// Keys are only the registered classes themselves. An unregistered subclass is found by
        /// CodeOf walking its base types, never by a direct lookup.
        /// </summary>
        static readonly Dictionary<Type, int> _dumpCodes = new Dictionary<Type, int>();

        static CirSim() {
            // The table has 512 slots, so every registered code must be below 512. A larger code
            // would throw inside this static constructor and leave CirSim unusable.
            dumpTypes = new CircuitElmCtor[512];
            // Each lambda only forwards its arguments. The element's constructor reads its own
            // values from the remaining tokens in st.
            Register<WireElm>('w', (s, x, y, x2, y2, f, st) => new WireElm(s, x, y, x2, y2, f, st));
            Register<ResistorElm>('r', (s, x, y, x2, y2, f, st) => new ResistorElm(s, x, y, x2, y2, f, st));
            Register<VoltageElm>('v', (s, x, y, x2, y2, f, st) => new VoltageElm(s, x, y, x2, y2, f, st));
            Register<RailElm>('R', (s, x, y, x2, y2, f, st) => new RailElm(s, x, y, x2, y2, f, st));
            Register<SwitchElm>('s', (s, x, y, x2, y2, f, st) => new SwitchElm(s, x, y, x2, y2, f, st));
            Register<Switch2Elm>('S', (s, x, y, x2, y2, f, st) => new Switch2Elm(s, x, y, x2, y2, f, st));
            Register<DiodeElm>('d', (s, x, y, x2, y2, f, st) => new DiodeElm(s, x, y, x2, y2, f, st));
            Register<ZenerElm>('z', (s, x, y, x2, y2, f, st) => new ZenerElm(s, x, y, x2, y2, f, st));
            Register<ProbeElm>('p', (s, x, y, x2, y2, f, st) => new ProbeElm(s, x, y, x2, y2, f, st));
            Register<OrGateElm>('O', (s, x, y, x2, y2, f, st) => new OrGateElm(s, x, y, x2, y2, f, st));
            Register<XorGateElm>('X', (s, x, y, x2, y2, f, st) => new XorGateElm(s, x, y, x2, y2, f, st));
            Register<IC7400Elm>('I', (s, x, y, x2, y2, f, st) => new IC7400Elm(s, x, y, x2, y2, f, st));
            Register<JKFlipFlopElm>('j', (s, x, y, x2, y2, f, st) => new JKFlipFlopElm(s, x, y, x2, y2, f, st));
            Register<BcdToSevenSegElm>('B', (s, x, y, x2, y2, f, st) => new BcdToSevenSegElm(s, x, y, x2, y2, f, st));
            Register<SevenSegElm>('D', (s, x, y, x2, y2, f, st) => new SevenSegElm(s, x, y, x2, y2, f, st));
            Register<IC78xxElm>('V', (s, x, y, x2, y2, f, st) => new IC78xxElm(s, x, y, x2, y2, f, st));
            Register<RelayElm>('y', (s, x, y, x2, y2, f, st) => new RelayElm(s, x, y, x2, y2, f, st));
            Register<DCMotorElm>('m', (s, x, y, x2, y2, f, st) => new DCMotorElm(s, x, y, x2, y2, f, st));
            Register<PhotoresistorElm>('P', (s, x, y, x2, y2, f, st) => new PhotoresistorElm(s, x, y, x2, y2, f, st));
            Register<ThermistorElm>('T', (s, x, y, x2, y2, f, st) => new ThermistorElm(s, x, y, x2, y2, f, st));
            Register<TransLineElm>('t', (s, x, y, x2, y2, f, st) => new TransLineElm(s, x, y, x2, y2, f, st));
            Register<SpeakerElm>('k', (s, x, y, x2, y2, f, st) => new SpeakerElm(s, x, y, x2, y2, f, st));
            Register<MicrophoneElm>('M', (s, x, y, x2, y2, f, st) => new MicrophoneElm(s, x, y, x2, y2, f, st));
            Register<AccelerometerElm>('A', (s, x, y, x2, y2, f, st) => new AccelerometerElm(s, x, y, x2, y2, f, st));
        }

        /// <summary>
        /// The code serves both as the index into dumpTypes and as the value written for T.
        /// Registering the same code twice keeps the later constructor, while both types stay
        /// mapped to that code.
        /// </summary>
        static void Register<T>(int code, CircuitElmCtor ctor) where T : CircuitElm {
            dumpTypes[code] = ctor;
            _dumpCodes[typeof(T)] = code;
        }

        /// <summary>
        /// The code of the element's type or of its nearest registered base (a DcVoltageElm dumps as a
        /// VoltageElm), or -1 when there is none.
        /// </summary>
        static int CodeOf(CircuitElm ce) {
            int code;
            // The search starts at the most derived type, so a class that is registered itself
            // outranks any registered base class it has.
            for (var t = ce.GetType(); t != null; t = t.BaseType) {
                if (_dumpCodes.TryGetValue(t, out code)) {
                    return code;
                }
            }
            return -1;
        }

        /// <summary>
        /// The type code an element's dump line starts with: a letter, or a number for codes past 'z'.
        /// </summary>
        public static string DumpTypeOf(CircuitElm ce) {
            int code = CodeOf(ce);
            if (code < 0) {
                throw new InvalidOperationException("no dump type for " + ce.GetType().Name);
            }
            // ASCII letters are written as the character and all other codes as a decimal number.
            // For example, 'w' (119) gives "w" and a code of 300 gives "300". A code of 53 gives
            // "53" rather than "5", because DumpCode would read "5" back as the number 5.
            return char.IsLetter((char)code) && code < 128 ? ((char)code).ToString() : code.ToString(CultureInfo.InvariantCulture);
        }

        static int DumpCode(string type) {
            int code;
            // A number is tried first, so "300" means code 300. A single non-numeric character
            // gives its char value, and anything else gives -1, which ReadDump reports as
            // unrecognized.
            if (int.TryParse(type, NumberStyles.Integer, CultureInfo.InvariantCulture, out code)) {
                return code;
            }
            return type.Length == 1 ? type[0] : -1;
        }

        /// <summary>
        /// Reads a dump. Without retain the circuit is replaced; with loadScopes the scope lines are read too.
        /// </summary>
        void ReadDump(StringReader reader, bool retain, bool loadScopes) {
            // The whole read holds _listLock, so DumpCircuit, which takes the same lock, never
            // sees a half-read element list.
            lock (_listLock) {
                if (!retain) {
                    // Without retain, every old element gets delete before the list is cleared,
                    // and the scopes, simulated time and stop state are reset with it.
                    foreach (var ce in elmList) {
                        ce.delete();
                    }
                    elmList.Clear();
                    _scopeList.Clear();
                    SimTime = 0;
                    stopMessage = null;
                    stopElm = null;
                }
                string line;
                while ((line = reader.ReadLine()) != null) {
                    var st = new StringTokenizer(line);
                    // StringTokenizer drops empty tokens, so blank or whitespace-only lines are
                    // skipped here.
                    if (!st.hasMoreTokens()) {
                        continue;
                    }
                    string type = st.nextToken();
                    try {
                        // Scope lines are always consumed. When loadScopes is false they are
                        // skipped rather than falling through to be read as an element code.
                        if (type == "o") {
                            if (loadScopes) {
                                _scopeList.Add(Scope.Undump(this, st));
                            }
                            continue;
                        }
                        if (type == "$") {
                            // Only the time step is read from a "$" line, and a later "$" line
                            // overrides an earlier one.
                            _simTimeStep = st.nextTokenDouble();
                            continue;
                        }
                        int code = DumpCode(type);
                        // A negative code, a code of 512 or more, or an empty slot all give null.
                        // That line is then reported and skipped while the rest of the dump still
                        // loads.
                        var ctor = code >= 0 && code < dumpTypes.Length ? dumpTypes[code] : null;
                        if (ctor == null) {
                            ReportError("Unrecognized dump type: " + type, null);
                            continue;
                        }
                        // These five integers always come first and in this order. Whatever
                        // follows them belongs to the element's constructor.
                        int xa = st.nextTokenInt(), ya = st.nextTokenInt(), xb = st.nextTokenInt(), yb = st.nextTokenInt(), f = st.nextTokenInt();
                        var elm = ctor(this, xa, ya, xb, yb, f, st);
                        // Nodes and points are set up before the element joins elmList, so the
                        // list never holds an element without them.
                        elm.allocNodes();
                        elm.UpdatePoints();
                        elmList.Add(elm);
                    } catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentOutOfRangeException) {
                        ReportError("Bad dump line \"" + line + "\": " + ex.Message, null);
                    }
                }
                foreach (var ce in elmList) {
                    // Every element is reset, including those kept by retain.
                    ce.reset();
                }
                needAnalyze();
            }
            // The event is raised after the lock is released, and only when the scope list may
            // have changed.
            if (loadScopes || !retain) {
                ScopeListChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The circuit as a dump that ReadDump reads back to the same circuit.
        /// </summary>
        public string DumpCircuit() {
            var sb = new StringBuilder();
            lock (_listLock) {
                // The "R" format with the invariant culture writes a double that nextTokenDouble
                // parses back to the same value in any locale.
                sb.Append("$ ").Append(_simTimeStep.ToString("R", CultureInfo.InvariantCulture)).Append('\n');
                // Elements of no registered type (the app's groups) are not part of the dump.
                foreach (var ce in elmList.Where(e => CodeOf(e) >= 0)) {
                    sb.Append(ce.Dump()).Append('\n');
                }
                // Scopes are written after every element, so a reader meets all element lines
                // before any scope line.
                foreach (var scope in _scopeList) {
                    sb.Append(scope.Dump()).Append('\n');
                }
            }
            return sb.ToString();
        }
    }
}
