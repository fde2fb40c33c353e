using System.Collections.Generic;
using Circuit.Elements;

namespace Circuit
{
    public partial class ConstExpression : Expression
    {
        private readonly double _value;

        public ConstExpression(double val)
        {
            _value = val;
        }

        public override IEnumerable<CircuitElm> Elements
        {
            get { return new CircuitElm[0]; }
        }
    }
}
