/*
 * Base class for the numeric expressions the circuit evaluates over time, with a nested parser.
 * Parse builds a ParseEnvironment, which reads the number format's decimal separator and signs,
 * tokenizes the whole text at once and then walks the token list with _pos. The parsed tree is
 * returned with the original text kept as SourceText. Subclasses implement Eval, list the circuit
 * elements they read through Elements, and write themselves back through InternalDump, which Dump
 * forwards to. Circuit and Title come from the first element when there is one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Circuit.Elements;

namespace Circuit
{
    public abstract partial class Expression
    {
        private string _sourceText;

        private partial class ParseEnvironment
        {
            private IFormatProvider _format;
            public readonly char DecimalSeparator;
            private char _chNegative;
            private char _chPositive;
            private int _pos;
            private List<Token> _tokens;
            private List<CircuitElm> _elms;

            public ParseEnvironment(string expression, IFormatProvider format, List<CircuitElm> elms)
            {
                Format = format;
                // Only the first character of each separator and sign is kept. A provider that is
                // not a NumberFormatInfo falls back to the current culture, the same rule as
                // NumberFormat.
                if (format is NumberFormatInfo)
                {
                    var nfi = format as NumberFormatInfo;
                    DecimalSeparator = nfi.NumberDecimalSeparator[0];
                    _chNegative = nfi.NegativeSign[0];
                    _chPositive = nfi.PositiveSign[0];
                }
                else
                {
                    var nfi = CultureInfo.CurrentCulture.NumberFormat;
                    DecimalSeparator = nfi.NumberDecimalSeparator[0];
                    _chNegative = nfi.NegativeSign[0];
                    _chPositive = nfi.PositiveSign[0];
                }

                // The token list is built once here; Next and CurrentToken only move an index
                // through it, and reading past the end throws from the list indexer.
                _tokens = Token.Tokenize(this, expression, format);
                _elms = elms;
            }

            public IFormatProvider Format
            {
                get { return _format; }
                private set { _format = value; } 
            }

            public void Next()
            {
                _pos++;
            }

            public Token CurrentToken
            {
                get { return _tokens[_pos]; }
            }

            public bool IsValid
            {
                // False for text that yields no tokens, such as an empty string.
                get { return _tokens.Count > 0; }
            }
        }

        private partial class Token
        {
            private static readonly char[] SingleCharTokens;
            private static readonly char[] DigitChars;
            private static readonly char[] FloatChars;

            static Token()
            {
                // Parentheses and the comma each become a token on their own.
                SingleCharTokens = new[] { '(', ')', ',' };
                DigitChars = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
                {
                    var floatChars = new List<char>(DigitChars);
                    floatChars.AddRange(new[] {'e', 'E', '-', '-'});
                    FloatChars = floatChars.ToArray();
                }
            }

            private char _operator;
            private string _primaryText;

            public Token(char op)
            {
                Operator = op;
            }

            public Token(string primaryText)
            {
                PrimaryText = primaryText;
            }

            public char Operator
            {
                get { return _operator; }
                private set { _operator = value; }
            }

            public string PrimaryText
            {
                get { return _primaryText; }
                private set { _primaryText = value; }
            }

            public bool IsOperator
            {
                // A token holds either an operator char or primary text; char 0 means it holds no
                // operator.
                get { return _operator != (char) 0; }
            }

            public bool IsPrimary
            {
                get { return _primaryText != null; }
            }
        }

        public abstract double Eval(double time);

        public abstract IEnumerable<CircuitElm> Elements { get; }
        protected abstract string InternalDump(IFormatProvider provider, List<ScopeTrack> tracks, List<CircuitElm> elms);

        protected Expression()
        {
        }

        /// <summary>
        /// Parses the text: numbers in the format's culture, t for the time, the built-in functions by
        /// name, + - * / and parentheses, and En.v for value v of elms[n]. Throws a FormatException
        /// with a message when the text does not parse.
        /// </summary>
        public static Expression Parse(string text, IFormatProvider format, List<CircuitElm> elms)
        {
            // A null text is parsed as empty, while SourceText keeps the original value, so it
            // stays null.
            var expression = new ParseEnvironment(text ?? "", format, elms).ParseAll();
            expression.SourceText = text;
            return expression;
        }

        /// <summary>
        /// Writes text, without spaces in the invariant culture, that parses back to this expression.
        /// </summary>
        public string Dump(IFormatProvider provider, List<ScopeTrack> tracks, List<CircuitElm> elms)
        {
            return InternalDump(provider, tracks, elms);
        }

        /// <summary>
        /// The number format the parser takes from provider: its own when it is a NumberFormatInfo,
        /// otherwise the current culture's.
        /// </summary>
        protected static NumberFormatInfo NumberFormat(IFormatProvider provider)
        {
            // Subclasses use this when dumping; FuncallExpression checks it for a comma decimal
            // separator.
            return provider as NumberFormatInfo ?? CultureInfo.CurrentCulture.NumberFormat;
        }

        public string SourceText
        {
            get { return _sourceText; }
            private set { _sourceText = value; }
        }

        public bool HasElements
        {
            // False when Elements is null or yields nothing.
            get { return Elements != null && Elements.Any(); }
        }

        public CirSim Circuit
        {
            get
            {
                // Returns the first element's circuit, or null when the expression reads no
                // element.
                foreach (var elm in Elements)
                {
                    return elm.Circuit;
                }
                return null;
            }
        }

        public string Title
        {
            get
            {
                // The first element's label, or the source text when there is no element.
                foreach (CircuitElm circuitElm in Elements)
                {
                    return circuitElm.LabelName;
                }
                return _sourceText;
            }
        }
    }
}
