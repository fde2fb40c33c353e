using System.Collections.Generic;
using Circuit.Elements;

namespace Circuit
{
    public partial class FunctionExpression : Expression
    {
        private ExpressionFunction _function;
        
        public FunctionExpression(ExpressionFunction fun)
        {
            Function = fun;
        }

        public ExpressionFunction Function
        {
            get { return _function; }
            private set { _function = value; }
        }

        public override IEnumerable<CircuitElm> Elements
        {
            get { return new CircuitElm[0]; }
        }
    }
}
