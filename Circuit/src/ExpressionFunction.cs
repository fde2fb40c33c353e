/*
 * Defines the named functions and operators that expressions can call. Each instance pairs a name
 * with an Eval delegate that receives argument expressions and a time. The static constructor
 * builds every built-in through Unop or Binop; these evaluate the arguments at that time and pass
 * the numbers to a Math method or a lambda. BuiltinFunctions lists them in a fixed order.
 */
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
        /// <summary>
        /// Set by Unop. FuncallExpression writes an operator with this flag as (-a) rather than
        /// (a-b).
        /// </summary>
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
        /// IsUnop functions take one argument, IsBinop ones two. Those named by a sign are the
        /// operators; the others are called by name.
        /// </summary>
        static ExpressionFunction()
        {
            // Each static field is assigned once here, and being static readonly it keeps this
            // instance afterwards.
            Abs = Unop("abs", Math.Abs);
            Acos = Unop("acos", Math.Acos);
            Asin = Unop("asin", Math.Asin);
            Atan2 = Binop("atan2", Math.Atan2);
            Cos = Unop("cos", Math.Cos);
            Cosh = Unop("cosh", Math.Cosh);
            Exp = Unop("exp", Math.Exp);
            Log = Unop("log", Math.Log);
            Max = Binop("max", Math.Max);
            Min = Binop("min", Math.Min);
            Pow = Binop("pow", Math.Pow);
            // Math.Sign throws on NaN, so NaN is passed through unchanged; any other input gives
            // -1, 0 or 1 as a double.
            Sign = Unop("sign", x => double.IsNaN(x) ? x : Math.Sign(x));
            Sin = Unop("sin", Math.Sin);
            Sinh = Unop("sinh", Math.Sinh);
            Sqrt = Unop("sqrt", Math.Sqrt);
            Tan = Unop("tan", Math.Tan);
            Tanh = Unop("tanh", Math.Tanh);
            Add = Binop("+", (a, b) => a + b);
            // The name "-" is shared with Negate; IsUnop and IsBinop tell the two apart.
            Subtract = Binop("-", (a, b) => a - b);
            Multiply = Binop("*", (a, b) => a * b);
            Divide = Binop("/", (a, b) => a / b);
            Negate = Unop("-", x => -x);
        }

        static ExpressionFunction Unop(string name, Func<double, double> f)
        {
            // Only args[0] is read, so extra arguments are ignored and an empty array makes the
            // index throw.
            return new ExpressionFunction { Name = name, IsUnop = true, Eval = (args, time) => f(args[0].Eval(time)) };
        }

        static ExpressionFunction Binop(string name, Func<double, double, double> f)
        {
            // Both arguments are evaluated at the same time, left one first. For example, pow with
            // arguments 2 and t at time 3 gives 8.
            return new ExpressionFunction { Name = name, IsBinop = true, Eval = (args, time) => f(args[0].Eval(time), args[1].Eval(time)) };
        }

        /// <summary>
        /// Lists the static instances in declaration order. Any that are unassigned come out as
        /// null.
        /// </summary>
        public static IEnumerable<ExpressionFunction> BuiltinFunctions
        {
            // This is an iterator, so the 22 functions are yielded afresh on each enumeration.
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
