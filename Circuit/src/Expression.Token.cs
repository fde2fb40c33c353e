/*
 * Turns expression text into the flat token list that ParseEnvironment walks by position.
 * Whitespace is dropped, runs of number or name characters become one token each, and every other
 * character becomes a one-character operator token.
 */
using System.Collections.Generic;
using System.Linq;

namespace Circuit
{
    public abstract partial class Expression
    {
        private partial class Token
        {
            /// <summary>
            /// Splits the text into numbers, names and one-character operators; whitespace only
            /// separates. A number takes FloatChars and the decimal separator when a digit follows
            /// it; a sign only right after an exponent letter.
            /// </summary>
            public static List<Token> Tokenize(ParseEnvironment env, string text, System.IFormatProvider format)
            {
                var tokens = new List<Token>();
                int i = 0;
                while (i < text.Length)
                {
                    char c = text[i];
                    // i moves past c before the branch, so whitespace and operators consume
                    // exactly one character each.
                    int start = i++;
                    if (char.IsWhiteSpace(c))
                        continue;
                    // A decimal separator starts a number only when a digit follows it. Otherwise
                    // it becomes an operator token on its own.
                    if (DigitChars.Contains(c) || (c == env.DecimalSeparator && IsDigitAt(text, i)))
                    {
                        // A sign is taken only right after 'e' or 'E', so "1e-3" stays one token
                        // while "1-3" gives three.
                        while (i < text.Length && (text[i] == env.DecimalSeparator ? IsDigitAt(text, i + 1)
                                   : env.IsSign(text[i]) ? (text[i - 1] == 'e' || text[i - 1] == 'E')
                                   : FloatChars.Contains(text[i])))
                            i++;
                        tokens.Add(new Token(text.Substring(start, i - start)));
                    }
                    else if (char.IsLetter(c) || c == '_')
                    {
                        // '.' is allowed inside names, which keeps element references such as
                        // "E2.0" whole.
                        while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.'))
                            i++;
                        tokens.Add(new Token(text.Substring(start, i - start)));
                    }
                    else
                    {
                        tokens.Add(new Token(c));
                    }
                }
                return tokens;
            }

            private static bool IsDigitAt(string text, int i)
            {
                return i < text.Length && DigitChars.Contains(text[i]);
            }
        }
    }
}
