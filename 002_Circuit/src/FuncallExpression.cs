using System.Collections.Generic;
using System.Linq;
using Circuit.Elements;

namespace Circuit
{
    public partial class FuncallExpression : Expression
    {
        private readonly ExpressionFunction _fun;
        private readonly Expression[] _args;

        public FuncallExpression(ExpressionFunction fun, params Expression[] args)
        {
            _fun = fun;
            _args = args;
        }

        public override IEnumerable<CircuitElm> Elements
        {
            // Collects the elements of all the arguments in order, so the same element can appear
            // more than once.
            get { return _args.SelectMany(exp => exp.Elements); }
        }
    }
}
