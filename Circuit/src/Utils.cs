using System;
using System.Globalization;

namespace Circuit {
    /// <summary>
    /// Formats readings with SI prefixes: 0.005 A gives "5 mA", 1000 Ω gives "1 kΩ".
    /// </summary>
    public static class Utils {
        static readonly string[] Prefixes = { "f", "p", "n", CirSim.MuString, "m", "", "k", "M", "G", "T" };

        /// <summary>
        /// While set on a thread, readings are written in full (round-trip) precision without a prefix,
        /// so CircuitElm.GetScopeValue reads back the exact value.
        /// </summary>
        [ThreadStatic]
        internal static bool Exact;

        public static string getUnitText(double v, string unit) {
            if (Exact) {
                return v.ToString("R", CultureInfo.InvariantCulture) + " " + unit;
            }
            double va = Math.Abs(v);
            if (va < 1e-15 || double.IsNaN(v) || double.IsInfinity(v)) {
                return (va < 1e-15 ? "0" : v.ToString(CultureInfo.InvariantCulture)) + " " + unit;
            }
            int i = (int)Math.Floor(Math.Log10(va) / 3) + 5;
            i = Math.Max(0, Math.Min(Prefixes.Length - 1, i));
            double scaled = v / Math.Pow(1000, i - 5);
            return Math.Round(scaled, 3).ToString("0.###", CultureInfo.InvariantCulture) + " " + Prefixes[i] + unit;
        }

        public static string getCurrentText(double i) => getUnitText(i, "A");

        public static string getVoltageText(double v) => getUnitText(v, "V");
    }
}
