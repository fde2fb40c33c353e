using System.Collections.Generic;
using Circuit.Elements;

namespace Circuit
{
    public partial class TimeExpression : Expression
    {
        public TimeExpression()
        {
        }

        public override IEnumerable<CircuitElm> Elements
        {
            get { return new CircuitElm[0]; }
        }
    }
}
