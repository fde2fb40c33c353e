namespace Circuit
{
	/// <summary>
	/// A text value being edited, possibly over several lines.
	/// </summary>
	public class TextField
	{
		string _text;
		bool _isMultiline;

		public TextField(string txt)
		{

			this._text = txt;
		}

		public string Text {
			get { return this._text; }
			set { this._text = value; }

		}

		public bool IsMultiline {
			get { return this._isMultiline; }
			set { this._isMultiline = value; }

		}
	}
}
