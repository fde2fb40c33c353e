using System;
using System.Collections.Generic;

namespace Circuit
{
    public class PartsList
    {
        private List<PartsListItem> _items;

        public PartsList(IEnumerable<CircuitElm> elms)
        {
            // Five basic parts are always added first, ahead of the circuit's own elements.
            Add(new DcVoltageElm());
            Add(new WireElm());
            Add(new ResistorElm());
            Add(new CapacitorElm());
            Add(new InductorElm());

            foreach (var ee in elms)
            {
                Add(ee);
            }
        }

        public IList<PartsListItem> Items => _items;

        public string Html { get; }

        public void Add(CircuitElm elm)
        {

        }

        private class PartsListItemComparer : IComparer<PartsListItem>
        {
            public int Compare(PartsListItem a, PartsListItem b)
            {
                // Sorts by Type, then Name, both ordinal, so upper and lower case differ.
                var comp = string.Compare(a.Type, b.Type, StringComparison.Ordinal);
                if (comp != 0) return comp;
                return string.Compare(a.Name, b.Name, StringComparison.Ordinal);
            }
        }
    }
}
