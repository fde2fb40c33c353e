/*
 * Splits a line once, up front, into non-empty tokens and hands them out in order. The number
 * helpers parse with the invariant culture, so dumps read the same in any locale. Reading past the
 * last token throws FormatException, which ReadDump catches.
 */
using System;
using System.Globalization;

namespace Circuit {
    /// <summary>
    /// Splits a dump line into tokens at any of the delimiter characters.
    /// </summary>
    public class StringTokenizer {
        readonly string[] _tokens;
        int _pos;

        public StringTokenizer(string text, string delimiters = " \t\r\n") {
            // RemoveEmptyEntries makes a run of delimiters count as one separator.
            _tokens = text.Split(delimiters.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        }

        public bool hasMoreTokens() => _pos < _tokens.Length;

        public string nextToken() {
            if (_pos >= _tokens.Length) {
                throw new FormatException("dump line ends too soon");
            }
            return _tokens[_pos++];
        }

        public int nextTokenInt() => int.Parse(nextToken(), CultureInfo.InvariantCulture);

        public double nextTokenDouble() => double.Parse(nextToken(), CultureInfo.InvariantCulture);
    }
}
