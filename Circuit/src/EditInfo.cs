/*
 * Describes one editable row: a name plus a number, a checkbox, a text field, a choice list, a
 * file picker, an action or a link, depending on which constructor or field is set. Value folds
 * these into one double, reading a checkbox as 1 or 0 and a choice as its selected index. This
 * lets callers treat every row as a number. Typed text goes through ValueText and
 * TryParseUnitText, which accept SI prefixes, so "2.2k" stores 2200. NumberFormat and
 * DecimalFormat turn fraction-digit limits into a .NET custom numeric format string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Circuit
{
	public class EditInfo
	{
		string _name;
		int _valueIndex;
		IEditable _circuit;
		CircuitElm _element;
		string _section;
		bool _needsNewDialog;
		/// <summary>
		/// Only the five-argument constructor sets this. FixedMin and FixedMax then appear in
		/// ValidValuesText.
		/// </summary>
		public readonly bool IsFixedRange;
		public readonly double FixedMin, FixedMax, FixedIncrement;
		bool _isPositive, _isIntegral, _isPercentage;
		public TextField textf;
		public Choice Choice;
		public readonly CheckBox checkbox;
		public Action Action;
		public FilePicker FilePicker;
		public string Link;
		double _value;
		bool _isPhysical;

		public EditInfo(string n)
		{

			_name = n;
		}

		public EditInfo(string n, double val)
		{

			_name = n;
			_value = val;

			// A negative starting value leaves IsPositive false, so ValidValuesText will not ask
			// for a positive number.
			IsPositive = val >= 0;
			IsIntegral = false;
			_isPercentage = false;
			IsPhysical = false;
		}

		public EditInfo(string n, bool check)
		{

			_name = n;
			checkbox = new CheckBox(check);
		}

		public EditInfo(string n, string text)
		{
			_name = n;
			textf = new TextField(text);
		}

		/// <summary>
		/// Chains to the number constructor first, so IsPositive still follows the sign of val.
		/// </summary>
		public EditInfo(string name, double val, double mn, double mx, double inc) : this(name, val)
		{
			FixedMin = mn;
			FixedMax = mx;
			FixedIncrement = inc;

			IsFixedRange = true;
		}

		public string Name {
			get { return this._name; }
			set { this._name = value; }
		}

		public int ValueIndex {
			get { return this._valueIndex; }
			set { this._valueIndex = value; }
		}

		public IEditable Circuit {
			get { return this._circuit; }
			set { this._circuit = value; }
		}

		public CircuitElm Element {
			get { return this._element; }
			set { this._element = value; }
		}
		public string Section {
			get { return this._section; }
			set { this._section = value; }
		}

		public bool NeedsNewDialog {
			get { return this._needsNewDialog; }
			set { this._needsNewDialog = value; }
		}

		public bool IsPositive {
			get { return this._isPositive; }
			set { this._isPositive = value; }
		}

		public bool IsIntegral {
			get { return this._isIntegral; }
			set { this._isIntegral = value; }
		}

		public bool IsPercentage {
			get { return this._isPercentage; }
			set { this._isPercentage = value; }
		}

		/// <summary>
		/// The number; a checkbox reads 1 when checked, a choice its selected index.
		/// </summary>
		public double Value {
			// A checkbox takes precedence over a Choice, and a Choice over the stored number.
			get { return checkbox != null ? (checkbox.Checked ? 1 : 0) : Choice != null ? Choice.SelectedIndex : this._value; }
			set
			{
				// Any value above 0.1 checks the box, so 1 checks it and 0 clears it.
				if (checkbox != null) checkbox.Checked = value > 0.1;
				// The cast truncates, so 2.9 selects index 2. The stored number below is updated
				// as well.
				if (Choice != null) Choice.SelectedIndex = (int)value;
				if (Math.Abs(this._value - value) == 0) return;
				this._value = value;
			}
		}

		public int IntegralValue {
			get {
				// Reads only the stored number, ignoring any checkbox or choice. It truncates
				// toward zero, so 3.7 gives 3 and -3.7 gives -3.
				return (int)this._value;
			}
		}

		public string ValueText {
			set {
				// Text that is not a number leaves the value as it was.
				if (TryParseUnitText(value, out double v))
					Value = v;
			}
		}

		public bool IsPhysical {
			get { return this._isPhysical; }
			set { this._isPhysical = value; }
		}

		public string ValidValuesText {
			get
			{
				string text = IsIntegral ? "a whole number" : "a number";
				// A fixed range takes precedence over the sign, giving for example "a number from
				// 0 to 10".
				if (IsFixedRange)
					text += " from " + FixedMin.ToString(CultureInfo.InvariantCulture) + " to " + FixedMax.ToString(CultureInfo.InvariantCulture);
				else if (IsPositive)
					text = "a positive " + text.Substring(2);
				return text;
			}
		}

		/// <summary>
		/// Marks a row that carries no number, such as a lone checkbox.
		/// </summary>
		public const double None = double.NaN;

		/// <summary>
		/// A number with a suggested range; unlike the five-argument form the range is not fixed.
		/// </summary>
		public EditInfo(string name, double val, double mn, double mx) : this(name, val)
		{
			// IsFixedRange stays false here, so these bounds never reach ValidValuesText.
			FixedMin = mn;
			FixedMax = mx;
		}

		public bool IsClassic { get; set; } = true;

		public bool IsChecked {
			// A row without a checkbox keeps the flag in _isChecked, so IsChecked works on any
			// row.
			get { return checkbox != null ? checkbox.Checked : _isChecked; }
			set { if (checkbox != null) checkbox.Checked = value; else _isChecked = value; }
		}
		bool _isChecked;

		public bool CheckboxChecked => IsChecked;

		public double value => Value;

		public Choice choice => Choice;

		public string Unit { get; set; }

		public float UnitWidth { get; set; }

		public static string getUnitText(double v, string u) => Utils.getUnitText(v, u);

		/// <summary>
		/// The label of the row, the same thing as Name.
		/// </summary>
		public string Text => _name;

		/// <summary>
		/// Copies the items, so changing the returned array leaves the Choice untouched.
		/// </summary>
		public string[] Choices => Choice == null ? new string[0] : new List<string>(Choice.Items).ToArray();

		public int ChoiceIndex {
			get { return Choice == null ? -1 : Choice.SelectedIndex; }
			set { if (Choice != null) Choice.SelectedIndex = value; }
		}

		public bool CanAdd => Choice != null && Choice.CanAdd;

		/// <summary>
		/// Height of the row that edits this value: a multi-line text needs more.
		/// </summary>
		public float EditorHeight => textf != null && textf.IsMultiline ? 132 : 44;

		/// <summary>
		/// The value as entered; false when there is no number.
		/// </summary>
		public bool TryParse(out double val)
		{
			// Reads through Value, so it fails only when Value is NaN, as it is for a row set to
			// None.
			val = Value;
			return !double.IsNaN(val);
		}

		static readonly string Prefixes = "fpnuµmkMGT";
		/// <summary>
		/// Each scale lines up with the letter at the same position in Prefixes; "u" and "µ" both
		/// mean micro.
		/// </summary>
		static readonly double[] PrefixScales = { 1e-15, 1e-12, 1e-9, 1e-6, 1e-6, 1e-3, 1e3, 1e6, 1e9, 1e12 };

		/// <summary>
		/// Reads a number with an optional SI prefix and unit, as getUnitText writes it:
		/// "2200", "2.2k", "2.2 kΩ", "5 mA", "-3.1 V", "1e-3".
		/// </summary>
		public static bool TryParseUnitText(string text, out double val)
		{
			val = double.NaN;
			if (text == null)
				return false;
			// Group 1 is the number with an optional exponent. Group 4 is the first non-space
			// character after the number, if there is one, and may be a prefix.
			var m = System.Text.RegularExpressions.Regex.Match(text.Trim(), @"^([-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?)\s*(\S?)");
			if (!m.Success || !double.TryParse(m.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out val))
				return false;
			// Example: for "2.2 kΩ", group 4 is "k", which is at index 6 in Prefixes, so the value
			// becomes 2.2 × 1e3 = 2200. "5 V" keeps 5 because "V" is a letter but not a prefix,
			// and "5 /" fails.
			var rest = text.Trim().Substring(m.Groups[4].Index);
			var p = m.Groups[4].Value.Length == 1 ? Prefixes.IndexOf(m.Groups[4].Value[0]) : -1;
			// A prefix letter scales the number ("5 mA" is 5e-3); any other letter is the unit.
			if (p >= 0)
				val *= PrefixScales[p];
			else if (rest.Length > 0 && !char.IsLetter(rest[0]) && rest[0] != 'Ω' && rest[0] != '%')
				return false;
			return true;
		}
	}




	/// <summary>
	/// A formatting contract configured through setters; DecimalFormat implements it.
	/// </summary>
	public abstract class NumberFormat
	{
		public abstract string format(object value);

		public NumberFormat()
		{
		}

		public abstract void setMaximumFractionDigits(int n);
		public abstract void setMinimumFractionDigits(int n);
		public abstract void setGroupingUsed(bool g);
	}

	public class DecimalFormat : NumberFormat
	{
		int _maximumFractionDigits, _minimumFractionDigits;
		string _format;

		public DecimalFormat()
		{

		}

		public override string format(object value)
		{
			var formattable = value as IFormattable;
			// Before any fraction-digit setter runs, the format is null, which gives the type's
			// general format. Values that are not IFormattable fall back to Convert.ToString.
			return formattable != null ? formattable.ToString(this._format, null) : Convert.ToString(value);
		}

		/// <summary>
		/// Example: minimum 1 and maximum 3 give "#,##0.0##;(#,##0.0##)". Under comma grouping,
		/// 1234.5 prints as 1,234.5 and -1234.5 as (1,234.5), with no minus sign.
		/// </summary>
		private void RebuildFormat()
		{
			this._format = "#,##0";
			if (_minimumFractionDigits > 0 || _maximumFractionDigits > 0)
				this._format += ".";
			for (int i = 0; i < _minimumFractionDigits; i++)
				this._format += "0";
			// If the minimum is larger than the maximum, this loop adds nothing.
			for (int j = 0; j < (_maximumFractionDigits - _minimumFractionDigits); j++)
				this._format += "#";
			this._format = this._format + ";(" + this._format + ")";
		}

		public override void setMaximumFractionDigits(int n)
		{
			this._maximumFractionDigits = n;
			this.RebuildFormat();
		}

		public override void setMinimumFractionDigits(int n)
		{
			this._minimumFractionDigits = n;
			this.RebuildFormat();
		}

		public override void setGroupingUsed(bool g)
		{
		}
	}
}
