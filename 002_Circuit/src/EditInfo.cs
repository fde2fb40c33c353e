using System;

namespace Circuit
{
	/// <summary>
	/// One editable setting: a number (optionally with a fixed range), a checkbox or a text field.
	/// Only the control matching the chosen constructor is created; the others stay null.
	/// </summary>
	public class EditInfo
	{
		string _name;
		int _valueIndex;
		IEditable _circuit;
		CircuitElm _element;
		string _section;
		bool _needsNewDialog;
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

			// A non-negative starting value marks the field positive-only. For example, 0 counts
			// as positive and -5 does not.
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
		/// Chains to the numeric constructor first, so the sign and type flags are set before the
		/// range.
		/// </summary>
		public EditInfo(string name, double val, double mn, double mx, double inc) : this(name, val)
		{
			FixedMin = mn;
			FixedMax = mx;
			FixedIncrement = inc;

			// Only this constructor marks a fixed range; readonly fields can be set nowhere else.
			IsFixedRange = true;
		}

		public string Name {
			set { this._name = value; }
		}

		public int ValueIndex {
			set { this._valueIndex = value; }
		}

		public IEditable Circuit {
			set { this._circuit = value; }
		}

		public CircuitElm Element {
			set { this._element = value; }
		}
		public string Section {
			set { this._section = value; }
		}

		public bool NeedsNewDialog {
			set { this._needsNewDialog = value; }
		}

		public bool IsPositive {
			set { this._isPositive = value; }
		}

		public bool IsIntegral {
			set { this._isIntegral = value; }
		}

		public bool IsPercentage {
			set { this._isPercentage = value; }
		}

		public double Value {
			set
			{
				if (Math.Abs(this._value - value) == 0) return;
				this._value = value;
			}
		}

		public int IntegralValue {
			get {
				// The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
				return (int)this._value;
			}
		}

		public string ValueText {
			set {

			}
		}

		public bool IsPhysical {
			set { this._isPhysical = value; }
		}

		public string ValidValuesText {
			get
			{
				string temp=null;
				return temp;
			}
		}
	}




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

		/// <summary>
		/// Values that are not IFormattable, such as strings, fall back to Convert.ToString. Before
		/// any setter runs, the format is null, which gives default ToString output.
		/// </summary>
		public override string format(object value)
		{
			var formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(this._format, null) : Convert.ToString(value);
		}

		/// <summary>
		/// Builds a .NET custom format string. For example, min 1 and max 3 give
		/// "#,##0.0##;(#,##0.0##)", so negatives show in parentheses without a minus sign.
		/// </summary>
		private void RebuildFormat()
		{
			this._format = "#,##0";
			if (_minimumFractionDigits > 0 || _maximumFractionDigits > 0)
				this._format += ".";
			for (int i = 0; i < _minimumFractionDigits; i++)
				this._format += "0";
			// If the maximum is below the minimum, this adds no optional digits.
			for (int j = 0; j < (_maximumFractionDigits - _minimumFractionDigits); j++)
				this._format += "#";
			string str2 = this._format;
			this._format = str2 + ";(" + this._format + ")";
		}

		/// <summary>
		/// Each setter rebuilds the whole string, so minimum and maximum may be set in either
		/// order.
		/// </summary>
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
