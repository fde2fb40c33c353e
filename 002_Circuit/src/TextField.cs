namespace Circuit
{
	/// <summary>
	/// Settings are write-only: values are stored but cannot be read back here.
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
			set { this._text = value; }

		}

		public bool IsMultiline {
			set { this._isMultiline = value; }

		}
	}
}
