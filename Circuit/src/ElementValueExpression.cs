using System;
using System.Collections.Generic;
using Circuit.Elements;

namespace Circuit
{
    public partial class ElementValueExpression : Expression
    {
        public readonly CircuitElm Element;
        public readonly int ValueIndex;

        string _titleName;
        string _title;

        public ElementValueExpression(CircuitElm elm, int index)
        {
            Element = elm;
            ValueIndex = index;
            UpdateTitle();
        }

        /// <summary>
        /// Titled from the element: its label, then the value index.
        /// </summary>
        void UpdateTitle()
        {
            _titleName = Element.LabelName;
            _title = _titleName + "." + ValueIndex;
        }

        public override double Eval(double time)
        {
            return Element.GetScopeValue(ValueIndex);
        }

        /// <summary>
        /// Written as E, the element's index in elms, a dot and the value index.
        /// </summary>
        protected override string InternalDump(IFormatProvider provider, List<ScopeTrack> tracks, List<CircuitElm> elms)
        {
            return "E" + elms.IndexOf(Element) + "." + ValueIndex;
        }

        public override IEnumerable<CircuitElm> Elements
        {
            get
            {
                yield return Element;
            }
        }
    }
}
