/*
 * Stands for the time in an expression. Eval returns the time it is passed, the dump is "t", and
 * it refers to no circuit elements.
 */
using System;
using System.Collections.Generic;
using Circuit.Elements;

namespace Circuit
{
    public partial class TimeExpression : Expression
    {
        public TimeExpression()
        {
        }

        public override double Eval(double time)
        {
            return time;
        }

        protected override string InternalDump(IFormatProvider provider, List<ScopeTrack> tracks, List<CircuitElm> elms)
        {
            return "t";
        }

        public override IEnumerable<CircuitElm> Elements
        {
            get { return new CircuitElm[0]; }
        }
    }
}
