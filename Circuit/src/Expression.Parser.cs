/*
 * A recursive-descent parser over ParseEnvironment's token list, advancing _pos through Next. The
 * levels are ParseAll, ParseSum, ParseProduct, ParseUnary and ParsePrimary. Each binary level
 * loops left-associatively, which gives + and - the lowest precedence, then * and /, then unary
 * signs. Primaries are parenthesised sums, numbers in the environment's format, t, built-in
 * function calls and E<index>.<value> element references. Every error is a FormatException whose
 * message names the offending token or the end of input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Circuit
{
    public abstract partial class Expression
    {
        private partial class ParseEnvironment
        {
            public bool IsSign(char c)
            {
                // Besides ASCII '-' and '+', the environment's own _chNegative and _chPositive
                // characters count as signs.
                return c == '-' || c == '+' || c == _chNegative || c == _chPositive;
            }

            private bool AtEnd
            {
                get { return _pos >= _tokens.Count; }
            }

            private bool IsOperator(char op)
            {
                // AtEnd is checked first so that CurrentToken is never read past the last token.
                return !AtEnd && CurrentToken.IsOperator && CurrentToken.Operator == op;
            }

            private bool IsMinus
            {
                get { return IsOperator('-') || IsOperator(_chNegative); }
            }

            private bool IsPlus
            {
                get { return IsOperator('+') || IsOperator(_chPositive); }
            }

            private void Expect(char op)
            {
                if (!IsOperator(op))
                    throw new FormatException(AtEnd ? "'" + op + "' expected at the end." : "'" + op + "' expected before " + Describe(CurrentToken) + ".");
                Next();
            }

            private static string Describe(Token token)
            {
                return "'" + (token.IsPrimary ? token.PrimaryText : token.Operator.ToString()) + "'";
            }

            public Expression ParseAll()
            {
                // ParseAll rejects an invalid environment before any token is read.
                if (!IsValid)
                    throw new FormatException("The expression is empty.");
                var expression = ParseSum();
                // Tokens left over after a full sum are an error. For example, "1 2" stops after 1
                // and reports "Unexpected '2'."
                if (!AtEnd)
                    throw new FormatException("Unexpected " + Describe(CurrentToken) + ".");
                return expression;
            }

            private Expression ParseSum()
            {
                var expression = ParseProduct();
                while (IsPlus || IsMinus)
                {
                    // The operator is chosen before Next moves past it. The loop nests to the
                    // left, so "8-2-1" becomes (8-2)-1 = 5.
                    var fun = IsPlus ? ExpressionFunction.Add : ExpressionFunction.Subtract;
                    Next();
                    expression = new FuncallExpression(fun, expression, ParseProduct());
                }
                return expression;
            }

            private Expression ParseProduct()
            {
                var expression = ParseUnary();
                while (IsOperator('*') || IsOperator('/'))
                {
                    var fun = IsOperator('*') ? ExpressionFunction.Multiply : ExpressionFunction.Divide;
                    Next();
                    // The right operand comes from ParseUnary, so "2*-3" parses as 2 times
                    // Negate(3).
                    expression = new FuncallExpression(fun, expression, ParseUnary());
                }
                return expression;
            }

            private Expression ParseUnary()
            {
                if (IsMinus)
                {
                    Next();
                    // Signs may repeat: "--2" gives Negate(Negate(2)), and a leading plus is
                    // simply dropped.
                    return new FuncallExpression(ExpressionFunction.Negate, ParseUnary());
                }
                if (IsPlus)
                {
                    Next();
                    return ParseUnary();
                }
                return ParsePrimary();
            }

            private Expression ParsePrimary()
            {
                if (AtEnd)
                    throw new FormatException("The expression ends too early.");
                if (IsOperator('('))
                {
                    Next();
                    // Inside parentheses the grammar starts again at the sum level, and a missing
                    // ')' fails in Expect.
                    var inner = ParseSum();
                    Expect(')');
                    return inner;
                }
                var token = CurrentToken;
                if (!token.IsPrimary)
                    throw new FormatException("Unexpected " + Describe(token) + ".");
                Next();
                var text = token.PrimaryText;
                // Only text starting with a digit or the decimal separator is treated as a number.
                // It is parsed with the environment's number format, so its exponent and separator
                // must match that format.
                if (char.IsDigit(text[0]) || text[0] == DecimalSeparator)
                {
                    double value;
                    if (!double.TryParse(text, NumberStyles.Float, NumberFormat(Format), out value))
                        throw new FormatException("'" + text + "' is not a number.");
                    return new ConstExpression(value);
                }
                // The match is case-sensitive, so only lower-case "t" means time.
                if (text == "t")
                    return new TimeExpression();
                // Only functions whose names start with a letter can be called by name, and the
                // name match ignores case.
                var fun = ExpressionFunction.BuiltinFunctions.FirstOrDefault(
                    f => char.IsLetter(f.Name[0]) && string.Equals(f.Name, text, StringComparison.OrdinalIgnoreCase));
                if (fun != null)
                {
                    Expect('(');
                    var args = new List<Expression> { ParseSum() };
                    while (IsOperator(','))
                    {
                        Next();
                        args.Add(ParseSum());
                    }
                    Expect(')');
                    // A unary function must get exactly one argument and any other exactly two.
                    // Too few or too many throws after the closing ')'.
                    int count = fun.IsUnop ? 1 : 2;
                    if (args.Count != count)
                        throw new FormatException(fun.Name + " takes " + count + (count == 1 ? " argument." : " arguments."));
                    return new FuncallExpression(fun, args.ToArray());
                }
                // Each index has at most nine digits, so int.Parse cannot overflow. The tokenizer
                // keeps '.' inside names, so a text like "E2.0" arrives as one token.
                var match = Regex.Match(text, @"^E(\d{1,9})\.(\d{1,9})$");
                if (match.Success)
                {
                    int index = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                    // Only the element index is checked here, against _elms. The value index is
                    // passed on unchecked.
                    if (_elms == null || index >= _elms.Count)
                        throw new FormatException("There is no element " + index + ".");
                    return new ElementValueExpression(_elms[index], int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture));
                }
                throw new FormatException("Unknown name '" + text + "'.");
            }
        }
    }
}
