/*
 * Holds one on/off state, which EditInfo reads as 1 or 0.
 */
namespace Circuit
{
	public class CheckBox
	{
		bool _checked;

		public CheckBox(bool check)
		{

			this._checked = check;
		}
		public CheckBox()
		{

		}
		public bool Checked {
			get { return this._checked; }
			set { this._checked = value; }
		}
	}
}
