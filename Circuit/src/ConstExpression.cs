/*
 * Wraps a fixed number as an expression. Eval ignores the time and returns the number, and no
 * circuit elements are referenced.
 */
using System;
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

        public override double Eval(double time)
        {
            return _value;
        }

        protected override string InternalDump(IFormatProvider provider, List<ScopeTrack> tracks, List<CircuitElm> elms)
        {
            // The round-trip "R" format writes enough digits for parsing to recover the same
            // double.
            return _value.ToString("R", NumberFormat(provider));
        }

        public override IEnumerable<CircuitElm> Elements
        {
            get { return new CircuitElm[0]; }
        }
    }
}
