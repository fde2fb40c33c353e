/*
 * Runs small circuits through CirSim. ReadDump builds elmList in dump line order,
 * RunCircuitIfNeeded analyzes and steps the circuit, and results are read back from the elements
 * through getInfo text, getVoltageDelta and getCurrent. Failures surface as stopMessage, HasError
 * and the Error event rather than as exceptions. A stopped circuit stays stopped until it is
 * changed and restarted. Dump round trips, palette elements, edit values, an element that never
 * converges and the background CircuitUpdater are covered as well.
 */
using System;
using System.Linq;
using System.Threading;
using Circuit.Elements;
using Xunit;

namespace Circuit.Tests
{
    public class SimulationTests
    {
        // A 10 V source (minus at the bottom left) feeding two 1 kΩ resistors in series.
        const string Divider =
            "v 100 300 100 100 0 0 40 10 0 0 0.5\n" +
            "r 100 100 300 100 0 1000\n" +
            "r 300 100 300 300 0 1000\n" +
            "w 300 300 100 300 0\n";

        /// <summary>
        /// Reads a dump into the given simulator, or a new one, and runs it once. Passing sim lets
        /// a test attach Error handlers before the dump is read.
        /// </summary>
        static CirSim Run(string dump, CirSim sim = null)
        {
            sim = sim ?? new CirSim();
            sim.ReadDump(dump, false);
            sim.RunCircuitIfNeeded();
            return sim;
        }

        static string[] Info(CircuitElm elm)
        {
            // getInfo fills an array the caller provides, so the array is sized with
            // CircuitElm.InfoCount.
            var arr = new string[CircuitElm.InfoCount];
            elm.getInfo(arr);
            return arr;
        }

        [Fact]
        public void DividerGivesFiveVoltsAndFiveMilliampsInLowerResistor()
        {
            var sim = Run(Divider);
            Assert.Null(sim.stopMessage);
            Assert.True(sim.SimTime > 0);
            // Each resistor takes half of the 10 V: 5 V, and 10 V / 2000 Ω = 5 mA.
            var lower = Info(sim.elmList[2]);
            Assert.Equal("resistor", lower[0]);
            Assert.Equal("I = 5 mA", lower[1]);
            Assert.Equal("Vd = 5 V", lower[2]);
        }

        [Fact]
        public void DumpReadsBackTheSame()
        {
            var dump = "$ 5E-06\n" + Divider +
                "v 400 300 400 100 0 1 50 3 0.5 30 0.5\n" +
                "R 500 100 500 50 0 0 40 12 0 0 0.5\n" +
                "s 500 100 600 100 0 1 false\n" +
                "S 600 100 700 100 1 2 false 3\n" +
                "d 700 100 800 100 0 0.7\n" +
                "z 800 100 900 100 0 0.8 4.7\n" +
                "p 300 100 300 300 1\n";
            var sim = new CirSim();
            sim.ReadDump(dump, false);
            // Dumping right after reading must reproduce the text line for line, including the "$"
            // time-step line.
            Assert.Equal(dump, sim.DumpCircuit());

            var again = new CirSim();
            // A second read of the written dump gives the same text again and restores the 5 µs
            // time step.
            again.ReadDump(sim.DumpCircuit(), false);
            Assert.Equal(dump, again.DumpCircuit());
            Assert.Equal(5e-6, again.timeStep);
        }

        [Fact]
        public void PaletteDcSourceDumpsAsVoltageLine()
        {
            // DcVoltageElm has no code of its own; it is written as the VoltageElm it is.
            var sim = new CirSim();
            sim.AddElement(new DcVoltageElm());
            // A palette source that was never moved is written at 0,0 with its default values.
            Assert.Equal("v 0 0 0 0 0 0 40 5 0 0 0.5", sim.elmList[0].Dump());
            Assert.EndsWith("\nv 0 0 0 0 0 0 40 5 0 0 0.5\n", sim.DumpCircuit());
        }

        [Fact]
        public void ZenerFedFromTwelveVoltRailHoldsItsZenerVoltage()
        {
            // 12 V rail -> 1 kΩ -> zener cathode; the anode sits on a 0 V rail.
            var sim = Run(
                "R 100 100 100 50 0 0 40 12 0 0 0.5\n" +
                "r 100 100 100 200 0 1000\n" +
                "z 100 300 100 200 0 0.8 5.6\n" +
                "R 100 300 100 350 0 0 40 0 0 0 0.5\n");
            Assert.Null(sim.stopMessage);
            var zener = sim.elmList[2];
            // Both readings are negated before the range check, because the element reports them
            // as negative in this orientation. A 5.6 V drop across it leaves (12-5.6)/1000 = 6.4
            // mA through the resistor.
            Assert.InRange(-zener.getVoltageDelta(), 5.5, 5.7);
            Assert.InRange(-zener.getCurrent().Value, 0.0062, 0.0066);
        }

        [Fact]
        public void AcSourceFollowsFrequencyAndAmplitude()
        {
            var sim = Run("v 100 300 100 100 0 1 50 3 0 0 0.5\nr 100 100 100 300 0 1000\n");
            for (int i = 0; i != 3; i++) {
                sim.RunCircuitIfNeeded();
                // The last step computed the source at the time before SimTime advanced.
                double t = sim.SimTime - sim.timeStep;
                // Expected source voltage at the step's time: 3·sin(2π·50·t).
                double expected = 3 * Math.Sin(2 * Math.PI * 50 * t);
                Assert.Equal(expected, ((VoltageElm)sim.elmList[0]).getVoltage(), 9);
                // The resistor is the only load, so it carries the full source voltage; this check
                // allows 6 decimals instead of 9.
                Assert.Equal(expected, sim.elmList[1].getVoltageDelta(), 6);
            }
        }

        [Fact]
        public void OpenedSwitchStopsCurrentAndTwoWaySwitchMovesIt()
        {
            var sim = Run(
                "v 100 300 100 100 0 0 40 10 0 0 0.5\n" +
                "s 100 100 200 100 0 1 false\n" +
                "r 200 100 200 300 0 1000\n" +
                "w 200 300 100 300 0\n");
            // With the switch closed, 10 V across 1 kΩ gives 10 mA.
            Assert.Equal(0.01, sim.elmList[2].getCurrent().Value, 4);
            ((SwitchElm)sim.elmList[1]).toggle(sim.elmList);
            // The toggle takes effect in this run, after which info entry 3 reads "open" and no
            // current flows.
            sim.RunCircuitIfNeeded();
            Assert.Equal("open", Info(sim.elmList[1])[3]);
            Assert.Equal(0, sim.elmList[2].getCurrent().Value, 9);

            // Common pole at (100,100); throws at (200,84) and (200,116), each through 1 kΩ to ground.
            sim = Run(
                "v 100 300 100 100 0 0 40 10 0 0 0.5\n" +
                "S 100 100 200 100 0 0 false 0\n" +
                "r 200 84 300 84 0 1000\n" +
                "r 200 116 300 116 0 1000\n" +
                "w 300 84 300 116 0\n" +
                "w 300 116 100 300 0\n");
            // Before the toggle, all 10 mA go through the first throw's resistor and none through
            // the second.
            Assert.Equal(0.01, sim.elmList[2].getCurrent().Value, 4);
            Assert.Equal(0, sim.elmList[3].getCurrent().Value, 9);
            ((SwitchElm)sim.elmList[1]).toggle(sim.elmList);
            sim.RunCircuitIfNeeded();
            Assert.Equal(0, sim.elmList[2].getCurrent().Value, 9);
            Assert.Equal(0.01, sim.elmList[3].getCurrent().Value, 4);
        }

        [Fact]
        public void EditListValuesChangeTheSimulation()
        {
            var sim = Run(Divider);
            var lower = sim.elmList[2];
            // A resistor has exactly one edit value, its resistance.
            var ei = lower.EditInfoList.Single();
            ei.Value = 3000;
            lower.setEditValue(0, ei);
            // MarkChanged lets the next run pick up the new resistance. 10 V across 1 kΩ + 3 kΩ
            // gives 2.5 mA, and 7.5 V across the 3 kΩ resistor.
            sim.MarkChanged();
            sim.RunCircuitIfNeeded();
            Assert.Equal("I = 2.5 mA", Info(lower)[1]);
            Assert.Equal("Vd = 7.5 V", Info(lower)[2]);
        }

        [Fact]
        public void ProbeAcrossResistorReadsItsVoltage()
        {
            var sim = Run(Divider + "p 300 100 300 300 0\n");
            Assert.Null(sim.stopMessage);
            // The probe, read fifth, sits on the lower resistor's posts and reads its 5 V while
            // carrying no current.
            Assert.Equal("Vd = 5 V", Info(sim.elmList[4])[1]);
            Assert.Equal(0, sim.elmList[4].getCurrent().Value);
        }

        [Fact]
        public void ParallelSourcesOfDifferentVoltagesStopWithError()
        {
            var sim = new CirSim();
            ErrorEventArgs error = null;
            sim.Error += (s, e) => error = e;
            // Two sources on the same posts cannot hold both 10 V and 5 V, so the run stops and
            // the Error event carries the same message as stopMessage.
            Run("v 100 300 100 100 0 0 40 10 0 0 0.5\nv 100 300 100 100 0 0 40 5 0 0 0.5\nr 100 100 100 300 0 1000\n", sim);
            Assert.NotNull(sim.stopMessage);
            Assert.Equal(sim.stopMessage, error.Message);
            Assert.True(sim.HasError);
            // Once the circuit has stopped, another run leaves SimTime where it was.
            double t = sim.SimTime;
            sim.RunCircuitIfNeeded();
            Assert.Equal(t, sim.SimTime);

            // With one source removed, the stop button's start runs the circuit again.
            sim.elmList.RemoveAt(1);
            // The test sets MarkChanged, analyzeFlag and setStopped(false) before running again.
            // The resistor is now elmList[1] and carries 10 V / 1 kΩ = 10 mA.
            sim.MarkChanged();
            sim.analyzeFlag = true;
            sim.setStopped(false);
            sim.RunCircuitIfNeeded();
            Assert.Null(sim.stopMessage);
            Assert.True(sim.SimTime > t);
            Assert.Equal(0.01, sim.elmList[1].getCurrent().Value, 6);
        }

        [Fact]
        public void ZeroOhmLoopStopsWithSingularMatrix()
        {
            var sim = Run("v 100 300 100 100 0 0 40 10 0 0 0.5\nr 100 100 100 300 0 0\n");
            // A source across 0 Ω gives no solution, so the run stops with this message.
            Assert.Equal("Singular matrix!", sim.stopMessage);
        }

        [Fact]
        public void ElementWithoutPostsFirstLeavesGroundToTheNext()
        {
            // A chip of an unknown part number has no pins; with no source, ground goes to the resistor.
            var sim = Run("I 100 100 116 100 0 9999\nr 100 200 100 300 0 1000\n");
            // No stop message and a moving SimTime show that analysis still found a ground node.
            Assert.Null(sim.stopMessage);
            Assert.True(sim.SimTime > 0);
        }

        // A non-linear element that never settles.
        class NeverConverges : CircuitElm
        {
            /// <summary>
            /// As a non-linear element, its doStep is called while the simulator waits for
            /// convergence. Clearing Circuit.converged on every call keeps that wait from ever
            /// succeeding.
            /// </summary>
            public override bool nonLinear() => true;
            public override void doStep() => Circuit.converged = false;
            protected override void draw(CrossGraphics.IGraphics g) => throw new NotSupportedException();
        }

        [Fact]
        public void ElementThatNeverConvergesStopsTheSimulation()
        {
            var sim = new CirSim();
            sim.ReadDump(Divider, false);
            sim.AddElement(new NeverConverges());
            sim.RunCircuitIfNeeded();
            // The run gives up with this message and sets HasError.
            Assert.Equal("Convergence failed!", sim.stopMessage);
            Assert.True(sim.HasError);
        }

        [Fact]
        public void UnknownDumpLineIsReportedAndSkipped()
        {
            var sim = new CirSim();
            var messages = new System.Collections.Generic.List<string>();
            sim.Error += (s, e) => messages.Add(e.Message);
            // The scope line names element 4, of which there is none.
            sim.ReadDump("? 1 2 3 4 0\n" + Divider + "o 1 0.1 1 -1 1 1 4 0\n", false);
            // Errors arrive in dump order: the unknown "?" line first, then the scope line.
            // Reading carries on past both, so the divider's four elements load and no scope is
            // created.
            Assert.Contains("?", messages[0]);
            Assert.StartsWith("Bad dump line \"o 1", messages[1]);
            Assert.Equal(4, sim.elmList.Count);
            Assert.Empty(sim.Scopes);
        }

        [Fact]
        public void UpdaterRunsPausesStopsAndRunsAgain()
        {
            var sim = new CirSim();
            sim.ReadDump(Divider, false);
            // CircuitUpdater runs the simulation in the background. Each wait gives SimTime up to
            // 5 s to move.
            var updater = new CircuitUpdater(sim);
            updater.Run();
            Assert.True(SpinWait.SpinUntil(() => sim.SimTime > 0, 5000));
            updater.Pause();
            // Two 200 ms sleeps follow Pause: the first lets any step already under way finish,
            // and the second checks that time no longer moves.
            Thread.Sleep(200);
            double paused = sim.SimTime;
            Thread.Sleep(200);
            Assert.Equal(paused, sim.SimTime);
            updater.Run();
            Assert.True(SpinWait.SpinUntil(() => sim.SimTime > paused, 5000));
            updater.Stop();
            // SimTime holds after Stop, and a later Run starts it again. The final Stop ends the
            // updater before the test returns.
            double stopped = sim.SimTime;
            Thread.Sleep(200);
            Assert.Equal(stopped, sim.SimTime);
            updater.Run();
            Assert.True(SpinWait.SpinUntil(() => sim.SimTime > stopped, 5000));
            updater.Stop();
        }
    }
}
