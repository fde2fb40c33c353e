/*
 * Exercises circuit elements end to end by building each circuit from dump text, running the
 * simulator, and checking node voltages, info lines, edits and saved text. Run parses a dump and
 * steps until a time, Elm picks the first element of a type, Info reads its info lines and Edit
 * changes a setting and steps once more. Edits and clock changes go through the same Edit path, so
 * each assertion sees the state one run step after a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Circuit.Elements;
using CircuitLib.Audio;
using MonoTouch.AVFoundation;
using Xunit;

namespace Circuit.Tests
{
    /// <summary>
    /// Tests in the same xunit collection never run in parallel, which matters because the speaker
    /// test reads a static buffer of played samples.
    /// </summary>
    [Collection("Host")]
    public class ElementTests
    {
        // A rail of v volts whose post is at (x, y).
        static string Rail(int x, int y, double v) => $"R {x} {y} {x - 8} {y - 40} 0 0 40 {v} 0 0 0.5\n";

        /// <summary>
        /// Runs at least one step even when until is 0, then keeps stepping until the time is
        /// reached or the simulator stops; a stop message fails the test, so every caller gets a
        /// circuit that ran cleanly.
        /// </summary>
        static CirSim Run(string dump, CirSim sim = null, double until = 0)
        {
            sim = sim ?? new CirSim();
            sim.ReadDump(dump, false);
            do {
                sim.RunCircuitIfNeeded();
            } while (sim.stopMessage == null && sim.SimTime < until);
            Assert.Null(sim.stopMessage);
            return sim;
        }

        /// <summary>
        /// Takes the first element of the type in the order the dump listed them.
        /// </summary>
        static T Elm<T>(CirSim sim) where T : CircuitElm => sim.Elms.OfType<T>().First();

        /// <summary>
        /// Sizes the array to the element's info capacity; index 0 is left to the element, and the
        /// tests read from index 1 up.
        /// </summary>
        static string[] Info(CircuitElm elm)
        {
            var arr = new string[CircuitElm.InfoCount];
            elm.getInfo(arr);
            return arr;
        }

        /// <summary>
        /// The simulator is asked to analyze again before the single run step, so the edited value
        /// is in effect when the next assertion reads voltages or info.
        /// </summary>
        static void Edit(CirSim sim, CircuitElm elm, int n, double v)
        {
            elm.setEditValue(n, new EditInfo("", v));
            sim.needAnalyze();
            sim.RunCircuitIfNeeded();
        }

        [Fact]
        public void OrAndXorGatesGiveTheirFunctions()
        {
            // Inputs at (100, 84) high and (100, 116) low, output at (200, 100).
            const string gates = "O 100 100 200 100 0 2 5 0\nX 300 100 400 100 0 2 5 0\n";
            // OR gets 5 V and 0 V, so 5 V; XOR gets 5 V on both inputs, so 0 V.
            var sim = Run(gates + Rail(100, 84, 5) + Rail(100, 116, 0) + Rail(300, 84, 5) + Rail(300, 116, 5));
            Assert.Equal("Vout = 5 V", Info(Elm<OrGateElm>(sim))[1]);
            Assert.Equal("Vout = 0 V", Info(Elm<XorGateElm>(sim))[1]);
            // Dumping the gates back must give exactly the text that was read.
            Assert.Equal(gates, string.Concat(sim.Elms.OfType<GateElm>().Select(e => e.Dump() + "\n")));

            sim = Run(gates + Rail(100, 84, 0) + Rail(100, 116, 0) + Rail(300, 84, 5) + Rail(300, 116, 0));
            Assert.Equal("Vout = 0 V", Info(Elm<OrGateElm>(sim))[1]);
            // The XOR now sees 5 V and 0 V, so it goes high; the test expects the high level to be
            // edit value 1, giving 3.3 V.
            Edit(sim, Elm<XorGateElm>(sim), 1, 3.3);
            Assert.Equal("Vout = 3.3 V", Info(Elm<XorGateElm>(sim))[1]);
        }

        // Post of a chip's pin (1-based, dual in-line) when its first slot is at (100, 100).
        static (int, int) DipPost(int pin, int count) =>
            pin <= count / 2 ? (100 + (pin - 1) * 16, 132) : (100 + (count - pin) * 16, 84);

        // part, pin count, pins driven high (others low), pins expected high, expected low
        public static IEnumerable<object[]> Chips => new[] {
            new object[] { "7400", 14, new[] { 1, 2, 4 }, new[] { 6, 9, 12 }, new[] { 3 } },
            new object[] { "7402", 14, new[] { 2, 10 }, new[] { 6, 12 }, new[] { 3, 9 } },
            new object[] { "7404", 14, new[] { 1, 5, 13 }, new[] { 4, 10, 12 }, new[] { 2, 6, 14 } },
            new object[] { "7410", 14, new[] { 1, 2, 11, 4, 14 }, new[] { 7, 9 }, new[] { 13 } },
            new object[] { "7430", 14, new[] { 6, 7, 8, 9, 10, 11, 12, 13 }, new int[0], new[] { 5 } },
            new object[] { "7432", 14, new[] { 3, 13 }, new[] { 4, 9 }, new[] { 2, 11 } },
            new object[] { "7440", 14, new[] { 4, 5, 6, 7 }, new[] { 10 }, new[] { 8 } },
            new object[] { "7450", 14, new[] { 1, 10 }, new[] { 8 }, new[] { 2 } },
            new object[] { "7474", 14, new[] { 2 }, new[] { 9, 10 }, new[] { 6, 7 } },
            new object[] { "7486", 14, new[] { 2, 5, 6, 9 }, new[] { 1, 4 }, new[] { 7, 8 } },
            new object[] { "7442", 14, new[] { 1, 12 }, new[] { 2, 13 }, new[] { 14 } },
            new object[] { "7485", 16, new[] { 12, 8, 7 }, new[] { 2 }, new[] { 5, 13 } },
            new object[] { "74148", 16, new[] { 2, 3 }, new[] { 10, 13 }, new[] { 12, 14, 15 } },
            new object[] { "74153", 16, new[] { 2, 5, 12 }, new[] { 16 }, new[] { 8 } },
            new object[] { "74154", 24, new[] { 9, 12 }, new[] { 1, 8, 21 }, new[] { 18 } },
            new object[] { "74157", 16, new[] { 7, 10, 12 }, new[] { 5 }, new[] { 1, 4, 6 } },
            new object[] { "74175", 16, new int[0], new[] { 4, 7, 12, 15 }, new[] { 3, 5, 11, 13 } },
            new object[] { "74283", 16, new[] { 4, 6, 7, 8 }, new[] { 5, 14 }, new[] { 2, 10, 13 } },
            new object[] { "744075", 14, new[] { 1 }, new[] { 6 }, new[] { 10 } },
        };

        [Theory]
        [MemberData(nameof(Chips))]
        public void ChipDrivesItsOutputsAsThePartDoes(string part, int count, int[] high, int[] expectHigh, int[] expectLow)
        {
            // Pins with no rail are left unconnected; the test relies on the chip treating them as
            // low.
            var dump = $"I 100 100 116 100 0 {part}\n";
            foreach (var pin in high) {
                var (x, y) = DipPost(pin, count);
                dump += Rail(x, y, 5);
            }
            var sim = Run(dump);
            var chip = Elm<IC7400Elm>(sim);
            // One post per pin, and Volts is indexed by pin number minus one.
            Assert.Equal(count, chip.getPostCount());
            foreach (var pin in expectHigh)
                Assert.True(chip.Volts[pin - 1] > 2, part + " pin " + pin);
            foreach (var pin in expectLow)
                Assert.True(chip.Volts[pin - 1] < 0.5, part + " pin " + pin);
            // Only the chip's own line is compared, since the rails follow it in the dump.
            Assert.Equal(dump.Split('\n')[0], chip.Dump());
        }

        [Fact]
        public void Counter74163CountsAndLoadsOntoQAToQD()
        {
            // For example, pin 2 of 16 goes to (116, 132) and pin 10 to (196, 84).
            string Pin(int pin, double v) { var (x, y) = DipPost(pin, 16); return Rail(x, y, v); }
            // mr, e, ep and a high; pe (pin 8) high, then low to load; the clock on pin 2.
            var sim = Run("I 100 100 116 100 0 74163\n" + Pin(1, 5) + Pin(3, 5) + Pin(10, 5) + Pin(7, 5) + Pin(8, 5) + Pin(2, 0));
            // The rails were listed in dump order, so rails[4] feeds pin 8 and rails[5] is the
            // clock on pin 2.
            var chip = Elm<IC7400Elm>(sim);
            var rails = sim.Elms.OfType<RailElm>().ToList();
            // Pins 12 to 15 (Volts 11 to 14) give bits 0 to 3, so only pin 13 high reads as 2.
            int Q() => Enumerable.Range(0, 4).Sum(i => chip.Volts[11 + i] > 2 ? 1 << i : 0);
            var counts = new List<int> { Q() };
            // Each pass raises the clock, samples, then lowers it, so one rising edge per count.
            for (int i = 0; i != 3; i++) {
                Edit(sim, rails[5], 0, 5);
                counts.Add(Q());
                Edit(sim, rails[5], 0, 0);
            }
            Assert.Equal(new[] { 0, 1, 2, 3 }, counts);
            // With pin 8 low the next rising edge loads the data pins; only pin 3 is high, so the
            // loaded value is 1.
            Edit(sim, rails[4], 0, 0);
            Edit(sim, rails[5], 0, 5);
            Assert.Equal(1, Q());
        }

        [Fact]
        public void JKFlipFlopTogglesAndDecoderLightsTheDigit()
        {
            // J, K high; the clock goes high, low, high, low: Q toggles on rising edges.
            var sim = Run("j 100 100 116 100 0\n" + Rail(84, 100, 5) + Rail(84, 132, 5) + Rail(84, 116, 0));
            var jk = Elm<JKFlipFlopElm>(sim);
            // The clock rail is the last one in the dump.
            var clock = sim.Elms.OfType<RailElm>().Last();
            var q = new List<bool>();
            for (int i = 0; i != 4; i++) {
                // Even passes raise the clock and odd passes lower it.
                Edit(sim, clock, 0, i % 2 == 0 ? 5 : 0);
                q.Add(jk.Volts[3] > 2);
                // Volts[4] must always be the inverse of Q.
                Assert.NotEqual(q[i], jk.Volts[4] > 2);
            }
            // The first rise sets Q, the fall holds it, the second rise clears it and the last
            // fall holds it.
            Assert.Equal(new[] { true, true, false, false }, q);

            // 0101 into the decoder, whose outputs land on the display's inputs: a 5.
            sim = Run("B 100 100 116 100 0\nD 148 100 164 100 0\n" + Rail(84, 116, 5) + Rail(84, 148, 5));
            var display = Elm<SevenSegElm>(sim);
            // Volts 0 to 7 map to segments a to g and the dot.
            var lit = string.Concat(Enumerable.Range(0, 8).Where(i => display.Volts[i] > 2).Select(i => "abcdefg."[i]));
            Assert.Equal("acdfg", lit);
        }

        [Fact]
        public void Regulator7805Fed12VoltsHoldsFiveVolts()
        {
            // IN at (184, 200), GND at (216, 216), OUT at (248, 200) with a 100 Ω load.
            var sim = Run("V 200 200 216 200 0 7805\n" + Rail(184, 200, 12) + Rail(216, 216, 0) + "r 248 200 248 216 0 100\n" + Rail(248, 216, 0));
            var ic = Elm<IC78xxElm>(sim);
            Assert.Equal("Vout = 5 V", Info(ic)[2]);
            // Stripping the minus sign makes the check independent of the current's direction; 5 V
            // over 100 Ω is 50 mA.
            Assert.Equal("Iout = 50 mA", Info(ic)[3].Replace("-", ""));

            // Setting 0 switches the part to 7812; with only 12 V in, the test expects the output
            // to sit at 10 V, 2 V below the input.
            Edit(sim, ic, 0, 7812);
            Assert.Equal("Vout = 10 V", Info(ic)[2]);
        }

        [Fact]
        public void RelayClosesItsSwitchAndMotorSpinsUp()
        {
            // Coil (100,100)-(200,100); common (100,68); contact (132,68) through 1 kΩ to ground.
            var relay = "y 100 100 200 100 0 1 0.05 1000000 5 100 200\n" + Rail(100, 68, 5) +
                "r 132 68 132 20 0 1000\n" + Rail(132, 20, 0) + Rail(200, 100, 0);
            // Both coil ends are at 0 V, so no coil current and nothing through the contact.
            var sim = Run(relay + Rail(100, 100, 0));
            Assert.Equal("not energized", Info(Elm<RelayElm>(sim))[3]);
            Assert.True(Math.Abs(Elm<ResistorElm>(sim).getCurrent().Value) < 1e-4);
            // With 5 V across the coil it runs 0.05 s so the relay has time to pull in; 5 V
            // through 1 kΩ is then 5 mA.
            sim = Run(relay + Rail(100, 100, 5), until: 0.05);
            Assert.Equal("energized", Info(Elm<RelayElm>(sim))[3]);
            Assert.Equal("I = 5 mA", Info(Elm<ResistorElm>(sim))[1].Replace("-", ""));

            // Two seconds of 12 V lets the motor spin up close to its free-running state.
            sim = Run("m 100 100 200 100 0 12 4850 0.251 3.84 2.64 0.01 1.52E-06\n" + Rail(100, 100, 12) + Rail(200, 100, 0), until: 2);
            var motor = Elm<DCMotorElm>(sim);
            // Near free-running speed (508 rad/s, 4850 rpm) and current.
            Assert.True(EditInfo.TryParseUnitText(Info(motor)[3].Substring("speed = ".Length), out var rpm));
            // The bounds allow roughly 21% below and 10% above 4850 rpm.
            Assert.InRange(rpm, 3820, 5350);
            Assert.InRange(motor.getCurrent().Value, 0.1, 0.5);
        }

        [Fact]
        public void EnergisedRelayAndRunningMotorKeepTheirCurrentWhenAResistorIsEdited()
        {
            // Runs until the relay is energized and the motor has started, then takes the motor
            // current as a reference.
            var sim = Run("y 100 100 200 100 0 1 0.05 1000000 5 100 200\n" + Rail(100, 68, 5) + "r 132 68 132 20 0 1000\n" + Rail(132, 20, 0) +
                Rail(200, 100, 0) + Rail(100, 100, 5) + "m 300 100 400 100 0 12 4850 0.251 3.84 2.64 0.01 1.52E-06\n" + Rail(300, 100, 12) + Rail(400, 100, 0), until: 0.05);
            var motor = Elm<DCMotorElm>(sim);
            double before = motor.getCurrent().Value;
            // In real time the edit runs a step or so, far less than the coil or the winding take.
            sim.KeepInRealTime = true;
            // 5 V over the new 2 kΩ is 2.5 mA; the relay must stay energized and the motor current
            // must stay within 10%.
            Edit(sim, Elm<ResistorElm>(sim), 0, 2000);
            Assert.Equal("energized", Info(Elm<RelayElm>(sim))[3]);
            Assert.Equal("I = 2.5 mA", Info(Elm<ResistorElm>(sim))[1].Replace("-", ""));
            Assert.InRange(motor.getCurrent().Value / before, 0.9, 1.1);
        }

        [Fact]
        public void PhotoresistorFollowsLightAndThermistorTemperature()
        {
            // 10 V is across the part in both circuits.
            var sim = Run("P 100 100 200 100 0 1000 100\n" + Rail(100, 100, 10) + Rail(200, 100, 0));
            var photo = Elm<PhotoresistorElm>(sim);
            Assert.Equal("R = 50 kΩ", Info(photo)[4]);
            // Edit value 1 changes the light level; at 13 kΩ the current is 10 V / 13 kΩ = 769.231
            // uA.
            Edit(sim, photo, 1, 1000);
            Assert.Equal("R = 13 kΩ", Info(photo)[4]);
            Assert.Equal("I = 769.231 uA", Info(photo)[1]);

            // 298.15 K is 25 °C, where the part reads 10 kΩ.
            sim = Run("T 100 100 200 100 0 1000 298.15\n" + Rail(100, 100, 10) + Rail(200, 100, 0));
            var therm = Elm<ThermistorElm>(sim);
            Assert.Equal("R = 10 kΩ", Info(therm)[3]);
            // 323.15 K is 50 °C, so the resistance falls to 3.588 kΩ.
            Edit(sim, therm, 1, 323.15);
            Assert.Equal("R = 3.588 kΩ", Info(therm)[3]);
            Assert.Equal("Temperature = 50 degrees C", Info(therm)[4]);
        }

        [Fact]
        public void TransmissionLineDelayOfHalfAPeriodInverts()
        {
            // 50 Hz through 75 Ω into a 75 Ω line of 10 ms (half a period), ended in 75 Ω.
            var dump = "R 40 100 0 100 0 1 50 10 0 0 0.5\nr 40 100 100 100 0 75\n" + Rail(100, 116, 0) +
                "t 100 100 300 100 0 0.01 75 16\nr 300 100 300 116 0 75\n" + Rail(300, 116, 0);
            // The circuit is stepped in real time from a new simulator.
            var sim = Run(dump, new CirSim { KeepInRealTime = true });
            var line = Elm<TransLineElm>(sim);
            double maxLeft = 0;
            while (sim.SimTime < 0.1) {
                sim.RunCircuitIfNeeded();
                // The first 20 ms, one full period, is skipped so the delayed wave has reached the
                // far end.
                if (sim.SimTime < 0.02)
                    continue;
                // Left and right are the voltages across each port; a half-period delay makes them
                // opposite, so their sum stays near 0.
                double left = line.Volts[0] - line.Volts[1], right = line.Volts[2] - line.Volts[3];
                maxLeft = Math.Max(maxLeft, Math.Abs(left));
                Assert.InRange(left + right, -0.1, 0.1);
            }
            // The lower bound proves a signal reached the line; the upper bound keeps it at most
            // the source's 5 V.
            Assert.InRange(maxLeft, 0.5, 5.01);
            Assert.Equal("Z = 75 Ω", Info(line)[1]);
            Edit(sim, line, 1, 50);
            Assert.Equal("Z = 50 Ω", Info(line)[1]);
        }

        [Fact]
        public void SpeakerWritesItsCurrentToTheAudioPlayer()
        {
            AudioPlayer player = null;
            // The played buffer is static and shared, so only samples added by this test are read.
            int start = AVAudioOutputNode.Speaker.Played.Length;
            // The factory captures the player the simulator creates, so the test can check its
            // cleanup later.
            var sim = new CirSim { NewAudioPlayer = rate => player = new AudioPlayer(rate) };
            Run("k 100 100 200 100 0 8 1\nR 100 100 60 100 0 1 200 1 0 0 0.5\n" + Rail(200, 100, 0), sim, 0.02);
            Assert.NotNull(player);
            // 1 V over 8 Ω: 0.125 A peaks, full scale at 1 A.
            var played = AVAudioOutputNode.Speaker.Played.Skip(start).ToArray();
            Assert.InRange(played.Max(), 0.1, 0.126);
            Assert.InRange(played.Min(), -0.126, -0.1);
            // Deleting the speaker must clean up its player.
            Elm<SpeakerElm>(sim).delete();
            Assert.True(player.IsCleanedUp);
        }

        /// <summary>
        /// Reports a 1000 Hz rate; WriteSamples is left for the simulator to set and the test later
        /// calls it to push samples.
        /// </summary>
        class Recorder : IAudioRecorder
        {
            public int SampleRate => 1000;
            public Action<float[]> WriteSamples { get; set; }
            public void Dispose() { }
        }

        [Fact]
        public void MicrophoneAndAccelerometerFollowTheirDevices()
        {
            var recorder = new Recorder();
            var sim = new CirSim { NewAudioRecorder = rate => recorder };
            // 2 V full scale through its 1 kΩ into 1 kΩ: half reaches the load.
            Run("M 100 100 200 100 0 2\nr 100 100 100 200 0 1000\n" + Rail(100, 200, 0) + Rail(200, 100, 0), sim);
            var mic = Elm<MicrophoneElm>(sim);
            // No samples yet, so the output starts at 0 V.
            Assert.Equal(0, mic.Volts[0], 6);
            // A sample of 0.5 is 1 V of the 2 V full scale, and the 1 kΩ divider halves it to 0.5
            // V.
            recorder.WriteSamples(Enumerable.Repeat(0.5f, 100000).ToArray());
            sim.RunCircuitIfNeeded();
            Assert.Equal(0.5, mic.Volts[0], 3);
            Assert.Equal("recording", Info(mic)[3]);

            // The callback fills x, y and z with 1, -0.5 and 0 g.
            var accel = new CirSim { GetCurrentAccel = a => { a[0] = 1; a[1] = -0.5; a[2] = 0; } };
            // 2 V per g.
            Run("A 100 100 116 100 0 2\n", accel);
            var acc = Elm<AccelerometerElm>(accel);
            // At 2 V per g this gives 2, -1 and 0 V.
            Assert.Equal(new[] { 2.0, -1.0, 0.0 }, acc.Volts);
            Assert.Equal("Y = -1 V", Info(acc)[2]);
        }
    }
}
