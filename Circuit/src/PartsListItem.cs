/*
 * One line of a parts list: the element's description as its type, each editable field as a name
 * and text pair, and a name taken from the first plain numeric field. Count starts at one.
 */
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
            Count = 1;
            Type = e.DescriptionText;
            Properties = new List<KeyValuePair<string, string>>();
            EditInfo ei;
            // Reads fields until getEditInfo returns null, so it relies on the element returning
            // null past its last field.
            for (var n = 0; (ei = e.getEditInfo(n)) != null; n++)
            {
                // Checkboxes become "yes" or "no", choice and text fields their shown text, and
                // numeric fields a value with a unit picked from the label.
                var text = ei.checkbox != null ? (ei.checkbox.Checked ? "yes" : "no")
                    : ei.Choice != null ? ei.Choice.SelectedItem
                    : ei.textf != null ? ei.textf.Text
                    : EditInfo.getUnitText(ei.Value, UnitOf(ei.Name)).Trim();
                Properties.Add(new KeyValuePair<string, string>(ei.Name, text));
                // The part's name is its first number with its unit: "1 kΩ" for a resistor.
                if (Name == null && ei.checkbox == null && ei.Choice == null && ei.textf == null)
                    Name = text;
            }
            // No numeric field gives an empty name rather than null.
            Name = Name ?? "";
        }

        /// <summary>
        /// The unit a value's label names: "Resistance (ohms)" gives Ω.
        /// </summary>
        static string UnitOf(string label)
        {
            label = label ?? "";
            // Checked in order: "Coil Resistance (ohms)" gives Ω, "Nominal Voltage (V)" gives V,
            // and "Coil Inductance (mH)" matches none and gets no unit.
            if (label.Contains("ohm")) return CirSim.OhmString;
            if (label.Contains("(F)") || label.StartsWith("Capacitance")) return "F";
            if (label.Contains("(H)") || label.StartsWith("Inductance")) return "H";
            if (label.Contains("Voltage")) return "V";
            return "";
        }

        public string PropertiesString
        {
            get
            {
                // Fields whose text is blank are left out.
                return string.Join(", ", Properties?
                    .Where(x => !string.IsNullOrWhiteSpace(x.Value))
                    .Select(x => x.Key + " = " + x.Value) ?? new string[] { });
            }
        }
    }
}
