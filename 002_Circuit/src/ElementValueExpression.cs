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
        }

        void UpdateTitle()
        {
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
