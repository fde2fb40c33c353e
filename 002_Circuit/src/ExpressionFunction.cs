using System;
using System.Collections.Generic;

namespace Circuit
{
    /// <summary>
    /// A named function for expressions. Eval receives the argument expressions and the time value.
    /// </summary>
    public class ExpressionFunction
    {
        public string Name;
        public bool IsUnop;
        public bool IsBinop;
        public Func<Expression[], double, double> Eval;

        public static readonly ExpressionFunction Abs;
        public static readonly ExpressionFunction Acos;
        public static readonly ExpressionFunction Asin;
        public static readonly ExpressionFunction Atan2;
        public static readonly ExpressionFunction Cos;
        public static readonly ExpressionFunction Cosh;
        public static readonly ExpressionFunction Exp;
        public static readonly ExpressionFunction Log;
        public static readonly ExpressionFunction Max;
        public static readonly ExpressionFunction Min;
        public static readonly ExpressionFunction Pow;
        public static readonly ExpressionFunction Sign;
        public static readonly ExpressionFunction Sin;
        public static readonly ExpressionFunction Sinh;
        public static readonly ExpressionFunction Sqrt;
        public static readonly ExpressionFunction Tan;
        public static readonly ExpressionFunction Tanh;
        public static readonly ExpressionFunction Add;
        public static readonly ExpressionFunction Subtract;
        public static readonly ExpressionFunction Multiply;
        public static readonly ExpressionFunction Divide;
        public static readonly ExpressionFunction Negate;

        public ExpressionFunction()
        {
        }

        /// <summary>
        /// Lists the static instances in declaration order. Any that are unassigned come out as
        /// null.
        /// </summary>
        public static IEnumerable<ExpressionFunction> BuiltinFunctions
        {
            get
            {
                yield return Abs;
                yield return Acos;
                yield return Asin;
                yield return Atan2;
                yield return Cos;
                yield return Cosh;
                yield return Exp;
                yield return Log;
                yield return Max;
                yield return Min;
                yield return Pow;
                yield return Sign;
                yield return Sin;
                yield return Sinh;
                yield return Sqrt;
                yield return Tan;
                yield return Tanh;
                yield return Add;
                yield return Subtract;
                yield return Multiply;
                yield return Divide;
                yield return Negate;
            }
        }
    }
}
