/*
 * Exercises the scope and multimeter views against the divider circuit, in which each resistor
 * carries 10 V / 2000 Ω = 5 mA. Drawing goes into a CGGraphics recorder, and the tests read its
 * "Text" and "Polyline" operations to find labels, trace points and colors. A track is attached
 * with setElm(element, index), where index 1 picks the current, and RunCircuitIfNeeded then fills
 * it with values. The scope's edit values set its duration and manual range, and they are also
 * written to and read from the circuit dump.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using CrossGraphics;
using Xunit;

namespace Circuit.Tests
{
    public class ScopeTests
    {
        // A 10 V source feeding two 1 kΩ resistors in series: 5 mA through each.
        const string Divider =
            "v 100 300 100 100 0 0 40 10 0 0 0.5\n" +
            "r 100 100 300 100 0 1000\n" +
            "r 300 100 300 300 0 1000\n" +
            "w 300 300 100 300 0\n";

        static CirSim Read(string dump)
        {
            var sim = new CirSim();
            sim.ReadDump(dump, false);
            return sim;
        }

        [Fact]
        public void MeterShowsResistorLinesAndTouchingCurrentPutsItOnAScope()
        {
            var sim = Read(Divider);
            sim.RunCircuitIfNeeded();
            var resistor = sim.elmList[2];
            var meter = new Multimeter { Element = resistor, DrawElementTitle = true };
            // The handler reuses the first scope that reports Available, or else creates one and
            // adds it. The touch below must therefore leave exactly one scope with one track.
            meter.ToggleScopeValue += (elm, index) =>
            {
                var scope = sim.Scopes.FirstOrDefault(s => s.Available) ?? new Scope();
                if (!sim.Scopes.Contains(scope))
                    sim.Scopes.Add(scope);
                scope.setElm(elm, index);
            };
            var g = new CGGraphics();
            meter.Draw(g, new RectangleF(0, 0, 240, 300), null);
            var texts = g.OperationsOfKind("Text").Select(o => o.Text).ToList();
            Assert.Contains("resistor", texts);
            Assert.Contains("I", texts);
            Assert.Contains("mA", texts);
            Assert.Contains("Vd", texts);
            Assert.Contains("P", texts);

            var currentLabel = g.OperationsOfKind("Text").First(o => o.Text == "I");
            // The touch point sits one unit inside the drawn "I" label, so it hits that label and
            // toggles the current reading (index 1) onto a scope.
            var touch = new CanvasTouch(1, null, new PointF(currentLabel.Coords[0] + 1, currentLabel.Coords[1] + 1), 0);
            meter.TouchesBegan(new[] { touch }, default);

            var track = Assert.Single(Assert.Single(sim.Scopes).Tracks);
            Assert.Same(resistor, track.Element);
            Assert.Equal(1, track.Index);
            // The track only gets a value once the circuit runs again after the track was
            // attached.
            sim.RunCircuitIfNeeded();
            Assert.Equal(0.005, track.LastValue, 6);
        }

        [Fact]
        public void ScopeRecordsEachStepWritesCsvDrawsAndDropsRemovedElement()
        {
            var sim = Read(Divider);
            var scope = new Scope();
            sim.Scopes.Add(scope);
            var resistor = sim.elmList[2];
            scope.setElm(resistor, 1);
            sim.RunCircuitIfNeeded();
            // Number of steps taken: SimTime divided by timeStep, rounded to absorb floating-point
            // error.
            var steps = (int)Math.Round(sim.SimTime / sim.timeStep);
            Assert.True(steps > 2);

            var csv = new StringWriter();
            scope.WriteCsv(csv, ",");
            var rows = csv.ToString().Split('\n').Select(r => r.Trim()).Where(r => r != "").ToList();
            // The row count is TrackValues.Capacity rather than the step count, so only the first
            // min(steps, Capacity) rows are checked as recorded samples.
            Assert.Equal(TrackValues.Capacity, rows.Count);
            var recorded = rows.Take(Math.Min(steps, TrackValues.Capacity)).Select(r => r.Split(',')).ToList();
            // Rows run newest first: row 0 is stamped SimTime and row 1 is one timeStep earlier.
            Assert.Equal(sim.SimTime, double.Parse(recorded[0][0]), 9);
            Assert.Equal(sim.SimTime - sim.timeStep, double.Parse(recorded[1][0]), 9);
            Assert.All(recorded, r => Assert.Equal(0.005, double.Parse(r[1]), 6));

            var g = new CGGraphics();
            scope.Draw(g);
            // One track draws one polyline in that track's color, with at least two points (four
            // coordinates).
            var trace = Assert.Single(g.OperationsOfKind("Polyline"));
            Assert.Equal(scope.Tracks[0].Color, trace.Color);
            Assert.True(trace.Coords.Length >= 4);

            // Removing the element from the list and calling delete() on it must also drop its
            // track from the scope.
            sim.elmList.Remove(resistor);
            resistor.delete();
            Assert.Empty(scope.Tracks);
        }

        [Fact]
        public void UntickedRangeBoxLetsMinAndMaxRescaleTheTraceAndKeepsDurationAutomatic()
        {
            var sim = Read(Divider);
            var scope = new Scope();
            sim.Scopes.Add(scope);
            scope.setElm(sim.elmList[2], 1);
            sim.RunCircuitIfNeeded();
            float TraceY()
            {
                var g = new CGGraphics();
                scope.Draw(g);
                return g.OperationsOfKind("Polyline").Single().Coords[1];
            }
            var auto = TraceY();
            // The last edit value is the range checkbox; unticking it makes the scope use the
            // manual Min and Max entries.
            var range = scope.EditValues.Last();
            range.IsChecked = false;
            scope.SetEditValue(range);
            var max = scope.EditValues.First(e => e.Name == "Manual Range: Max");
            max.Value = 0.02;
            scope.SetEditValue(max);
            var min = scope.EditValues.First(e => e.Name == "Manual Range: Min");
            min.Value = 0;
            scope.SetEditValue(min);
            // A value of 0.005 in a 0 to 0.02 range gives (0.02-0.005)/(0.02-0) = 0.75, so the
            // trace sits three quarters of the way down from GraphArea.Top.
            Assert.Equal(scope.GraphArea.Top + scope.GraphArea.Height * 0.75f, TraceY(), 3);
            Assert.NotEqual(auto, TraceY());
            // The second edit value, the duration's automatic box, stays ticked while the range is
            // manual.
            Assert.True(scope.EditValues.ElementAt(1).IsChecked);
            Assert.False(scope.EditValues.Last().IsChecked);
        }

        [Fact]
        public void EditValuesSetDurationAndRangeAndMinAtMaxMovesMax()
        {
            var sim = Read(Divider);
            var scope = new Scope();
            sim.Scopes.Add(scope);
            scope.setElm(sim.elmList[2], 1);
            // Each value is looked up again by name, because setting one entry can change another,
            // as Max does below.
            EditInfo Field(string name) => scope.EditValues.First(e => e.Name == name);

            var duration = Field("Display Duration");
            duration.ValueText = "30";
            scope.SetEditValue(duration);
            Assert.Equal(30, Field("Display Duration").Value, 9);

            var max = Field("Manual Range: Max");
            max.Value = 8;
            scope.SetEditValue(max);
            var min = Field("Manual Range: Min");
            min.Value = 8;
            // Setting Min equal to Max (both 8) pushes Max up by 1 to 9, so the range does not end
            // up with zero width.
            scope.SetEditValue(min);
            Assert.Equal(8, Field("Manual Range: Min").Value);
            Assert.Equal(9, Field("Manual Range: Max").Value);

            // The scope's settings and its kept track go into the dump and come back from it.
            var dump = sim.DumpCircuit();
            Assert.Contains("\no 1 0.03 1 8 9 1 2 1\n", dump);
            // Reading the dump into a new CirSim and dumping again gives the same text, scope line
            // included.
            Assert.Equal(dump, Read(dump).DumpCircuit());

            var text = Field("Display Duration");
            // Text that doesn't parse leaves the previous value of 30 in place, while "2.2k" is
            // read with its k multiplier as 2200.
            text.ValueText = "abc";
            Assert.Equal(30, text.Value, 9);
            text.ValueText = "2.2k";
            Assert.Equal(2200, text.Value);
        }
    }
}
