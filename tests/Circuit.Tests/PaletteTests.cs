/*
 * Covers three view-side helpers built from the element classes: the add-element palette's filters
 * and search, the parts list built from a loaded circuit's elements, and the theme and grid
 * settings on CirSim. Each test builds its own objects, so no state passes between tests.
 */
using System;
using System.Linq;
using Circuit.Elements;
using Xunit;

namespace Circuit.Tests
{
    public class PaletteTests
    {
        [Fact]
        public void DigitalFilterListsGatesAndChipsAndSwitchSearchKeepsBothSwitches()
        {
            var palette = new AddElementViewModel();
            // With only the digital filter on, the list holds gates, 7400-series chips and
            // flip-flops, but no resistor.
            palette.FilterDigital = true;
            var digital = palette.Elements.Select(x => x.Element.GetType()).ToList();
            Assert.Contains(typeof(OrGateElm), digital);
            Assert.Contains(typeof(XorGateElm), digital);
            Assert.Contains(typeof(IC7400Elm), digital);
            Assert.Contains(typeof(JKFlipFlopElm), digital);
            Assert.DoesNotContain(typeof(ResistorElm), digital);

            // Filters combine: turning on the basic filter brings the resistor back while the
            // digital filter stays on.
            palette.FilterBasic = true;
            Assert.Contains(typeof(ResistorElm), palette.Elements.Select(x => x.Element.GetType()));
            // The search narrows the combined list to exactly the two switch classes. Ordering by
            // name length (9 for SwitchElm, 10 for Switch2Elm) keeps the comparison independent of
            // palette order.
            palette.SearchText = "switch";
            Assert.Equal(new[] { typeof(SwitchElm), typeof(Switch2Elm) },
                palette.Elements.Select(x => x.Element.GetType()).OrderBy(t => t.Name.Length));
        }

        [Fact]
        public void PartsListCountsResistorsByValueBesideTheBasicParts()
        {
            var sim = new CirSim();
            sim.ReadDump(
                "r 100 100 200 100 0 1000\n" +
                "r 200 100 300 100 0 1000\n" +
                "r 300 100 400 100 0 1000\n" +
                "r 400 100 500 100 0 2200\n", false);
            // Three 1000 Ω resistors and one 2200 Ω resistor form two rows keyed by displayed
            // value. Capacitor and Inductor rows appear with count 0 even though the circuit has
            // neither part.
            var parts = new PartsList(sim.elmList);
            var resistors = parts.Items.Where(x => x.Type == "Resistor").ToList();
            Assert.Equal(3, resistors.Single(x => x.Name == "1 kΩ").Count);
            Assert.Equal(1, resistors.Single(x => x.Name == "2.2 kΩ").Count);
            foreach (var basic in new[] { "Capacitor", "Inductor" })
                Assert.Equal(0, parts.Items.Single(x => x.Type == basic).Count);
            // The HTML rows list count, type and value in that order.
            Assert.Contains("<td>3</td><td>Resistor</td><td>1 kΩ</td>", parts.Html);
            Assert.Contains("<td>1</td><td>Resistor</td><td>2.2 kΩ</td>", parts.Html);
        }

        [Fact]
        public void EveryThemeNameRaisesThemeChangedAndUnknownNameThrows()
        {
            var sim = new CirSim();
            var changed = 0;
            sim.ThemeChanged += () => changed++;
            foreach (var theme in Themes.All)
                sim.ThemeName = theme.Name;
            // One event per assignment: the counter must end equal to the number of themes.
            Assert.Equal(Themes.All.Length, changed);
            Assert.Throws<FormatException>(() => sim.ThemeName = "No such theme");
        }

        [Fact]
        public void SnappingOnASixteenGridLandsOnMultiplesOfSixteen()
        {
            var sim = new CirSim { GridSize = 16 };
            // snapGrid rounds to the nearest multiple: 7 is below the midpoint 8 and goes to 0,
            // while 9 is above it and goes to 16.
            Assert.Equal(0, sim.snapGrid(7));
            Assert.Equal(16, sim.snapGrid(9));
        }
    }
}
