/*
 * Builds a bill of materials: one line per distinct pair of description and first value, each with
 * a count, kept sorted by description then value, and renders it as an HTML table. The seeded
 * common parts stay listed even when their count is zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Circuit.Elements;

namespace Circuit
{
    public class PartsList
    {
        private List<PartsListItem> _items;

        public PartsList(IEnumerable<CircuitElm> elms)
        {
            _items = new List<PartsListItem>();
            Add(new DcVoltageElm());
            Add(new WireElm());
            Add(new ResistorElm());
            Add(new CapacitorElm());
            Add(new InductorElm());
            // They are listed whether or not the circuit holds them, counting only its own.
            foreach (var item in _items)
                item.Count = 0;

            foreach (var elm in elms)
            {
                // Each element goes through Add, so one matching a seeded part raises that line's
                // count.
                Add(elm);
            }
        }

        public IList<PartsListItem> Items => _items;

        /// <summary>
        /// Every text cell is HTML-encoded; the count is written as is.
        /// </summary>
        public string Html => "<table>\n<tr><th>Count</th><th>Part</th><th>Value</th><th>Properties</th></tr>\n" +
            string.Concat(_items.Select(x => "<tr><td>" + x.Count + "</td><td>" + WebUtility.HtmlEncode(x.Type) + "</td><td>" +
                WebUtility.HtmlEncode(x.Name) + "</td><td>" + WebUtility.HtmlEncode(x.PropertiesString) + "</td></tr>\n")) + "</table>\n";

        /// <summary>
        /// Counts elm on the line of its type and value, making the line when it is the first.
        /// </summary>
        public void Add(CircuitElm elm)
        {
            var item = new PartsListItem(elm);
            // Two 1 kΩ resistors share one line with count 2; a 2 kΩ resistor gets its own.
            var same = _items.FirstOrDefault(x => x.Type == item.Type && x.Name == item.Name);
            if (same != null)
            {
                same.Count++;
                return;
            }
            _items.Add(item);
            // The whole list is re-sorted after each new line.
            _items.Sort(new PartsListItemComparer());
        }

        private class PartsListItemComparer : IComparer<PartsListItem>
        {
            public int Compare(PartsListItem a, PartsListItem b)
            {
                var comp = string.Compare(a.Type, b.Type, StringComparison.Ordinal);
                if (comp != 0) return comp;
                return string.Compare(a.Name, b.Name, StringComparison.Ordinal);
            }
        }
    }
}
