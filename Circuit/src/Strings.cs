using System;

namespace Circuit {
    /// <summary>
    /// Texts shown to the user. SystemStrings[key] gives the text for key, which is the key itself.
    /// </summary>
    public static class Strings {
        public class StringTable {
            public string this[string key] => key;
        }

        public static readonly StringTable SystemStrings = new StringTable();

        public const string Ohms = CirSim.OhmString;

        /// <summary>
        /// The path made safe for use in a link.
        /// </summary>
        public static string Url(string path) => path.Replace(" ", "%20");
    }
}
