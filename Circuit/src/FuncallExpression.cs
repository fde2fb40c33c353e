using System;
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

        public override double Eval(double time)
        {
            return _fun.Eval(_args, time);
        }

        /// <summary>
        /// Operators are written in parentheses, (a+b) or (-a); other functions as name(a,b), with a
        /// space after the comma when the decimal separator is a comma.
        /// </summary>
        protected override string InternalDump(IFormatProvider provider, List<ScopeTrack> tracks, List<CircuitElm> elms)
        {
            var args = _args.Select(a => a.Dump(provider, tracks, elms)).ToArray();
            if (char.IsLetter(_fun.Name[0]))
                return _fun.Name + "(" + string.Join(NumberFormat(provider).NumberDecimalSeparator == "," ? ", " : ",", args) + ")";
            return "(" + (_fun.IsUnop ? _fun.Name + args[0] : args[0] + _fun.Name + args[1]) + ")";
        }

        public override IEnumerable<CircuitElm> Elements
        {
            // Collects the elements of all the arguments in order, so the same element can appear
            // more than once.
            get { return _args.SelectMany(exp => exp.Elements); }
        }
    }
}
