using System;
using System.Collections.Generic;
using System.Linq;

namespace Circuit
{
    public class PartsListItem
    {
        public int Count;
        public string Name;
        public string Type;
        public List<KeyValuePair<string, string>> Properties;

        public PartsListItem(CircuitElm e)
        {
        }

        public string PropertiesString
        {
            get
            {
                // Blank values are skipped, the rest joined as "key = value"; null Properties
                // gives an empty string.
                return string.Join(", ", Properties?
                    .Where(x => !string.IsNullOrWhiteSpace(x.Value))
                    .Select(x => x.Key + " = " + x.Value) ?? new string[] { });
            }
        }
    }
}
