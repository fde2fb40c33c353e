/*
 * Wraps an ExpressionFunction used as a bare name. Eval calls it with no arguments, the dump is
 * just its name, and it refers to no elements.
 */
using System;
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

        /// <summary>
        /// The function called with no arguments.
        /// </summary>
        public override double Eval(double time)
        {
            // Unop and Binop functions read args[0], so only a function that ignores its arguments
            // can run here without an index error.
            return Function.Eval(new Expression[0], time);
        }

        protected override string InternalDump(IFormatProvider provider, List<ScopeTrack> tracks, List<CircuitElm> elms)
        {
            return Function.Name;
        }

        public override IEnumerable<CircuitElm> Elements
        {
            get { return new CircuitElm[0]; }
        }
    }
}
