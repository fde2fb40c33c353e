/*
 * Checks that wiring cleanup on a parsed circuit dump removes zero-length wires, splits a wire
 * where an element post lies on it, and merges in-line wires only where nothing else meets the
 * joint, without changing simulation results. Each test builds a CirSim from dump text, cleans it
 * through a shared helper, and compares the surviving wires as sorted coordinate strings. The last
 * test checks that deleting auto-routed wires leaves other elements in place.
 */
using System.Linq;
using Circuit.Elements;
using Xunit;

namespace Circuit.Tests
{
    public class WiringTests
    {
        /// <summary>
        /// Every cleanup here must leave the simulator flagged for analysis, so the helper asserts
        /// it once for all callers.
        /// </summary>
        static CirSim Cleaned(string dump)
        {
            var sim = new CirSim();
            sim.ReadDump(dump, false);
            sim.CleanupWiring();
            Assert.True(sim.NeedsAnalysis);
            return sim;
        }

        /// <summary>
        /// Sorting makes the comparisons independent of the order cleanup leaves wires in elmList.
        /// </summary>
        static string[] Wires(CirSim sim) =>
            sim.elmList.OfType<WireElm>().Select(w => w.X + "," + w.Y + "-" + w.X2 + "," + w.Y2).OrderBy(s => s).ToArray();

        [Fact]
        public void ZeroLengthWireIsRemovedAndWireAcrossPostIsSplitThere()
        {
            var sim = Cleaned(
                "w 100 100 100 100 0\n" +
                "w 100 100 300 100 0\n" +
                "r 200 100 200 300 0 1000\n");
            // The zero-length wire is gone, and the long wire is cut at 200,100, where the
            // resistor's post sits.
            Assert.Equal(new[] { "100,100-200,100", "200,100-300,100" }, Wires(sim));
        }

        [Fact]
        public void WiresInLineMergeButNotAtATeeOrAnElementPost()
        {
            var sim = Cleaned(
                "w 100 100 200 100 0\n" +
                "w 200 100 300 100 0\n" +
                "w 300 100 400 100 0\n");
            Assert.Equal(new[] { "100,100-400,100" }, Wires(sim));

            var tee = Cleaned(
                "w 100 100 200 100 0\n" +
                "w 200 100 300 100 0\n" +
                "w 200 100 200 200 0\n");
            // A third wire meeting at 200,100 keeps that joint, so all three wires survive.
            Assert.Equal(3, Wires(tee).Length);

            var post = Cleaned(
                "w 100 100 200 100 0\n" +
                "w 200 100 300 100 0\n" +
                "r 200 100 200 300 0 1000\n");
            Assert.Equal(2, Wires(post).Length);
        }

        [Fact]
        public void CleanedCircuitSimulatesAsBefore()
        {
            // The divider's return path is two wires in line and a zero-length wire.
            var sim = Cleaned(
                "v 100 300 100 100 0 0 40 10 0 0 0.5\n" +
                "r 100 100 300 100 0 1000\n" +
                "r 300 100 300 300 0 1000\n" +
                "w 300 300 200 300 0\n" +
                "w 200 300 100 300 0\n" +
                "w 200 300 200 300 0\n");
            // The merged wire runs from the first wire's start to the second wire's end, so its
            // direction is kept.
            Assert.Equal(new[] { "300,300-100,300" }, Wires(sim));
            sim.RunCircuitIfNeeded();
            Assert.Null(sim.stopMessage);
            // Only wires listed after the resistors were removed or merged, so index 2 is still
            // the second resistor.
            Assert.Equal(0.005, sim.elmList[2].getCurrent().Value, 9);
        }

        [Fact]
        public void DeleteAutoRoutedRemovesOnlyAutoRoutedWires()
        {
            var sim = new CirSim();
            sim.ReadDump("w 100 100 200 100 0\nw 200 100 300 100 0\nr 300 100 300 300 0 1000\n", false);
            var routed = (WireElm)sim.elmList[1];
            // Only this wire gets an AutoRoute, which marks it as auto-routed.
            routed.AutoRoute = new AutoRoute(null, new CircuitPoint(200, 100), new CircuitPoint(300, 100));
            sim.DeleteAutoRouted(true);
            Assert.DoesNotContain(routed, sim.elmList);
            // The plain wire and the resistor remain.
            Assert.Equal(2, sim.elmList.Count);
        }
    }
}
