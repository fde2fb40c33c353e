using CrossGraphics;

namespace Circuit.Elements
{
	/// <summary>
	/// Every override here has an empty body, so the probe draws nothing, reports nothing and
	/// ignores edits.
	/// </summary>
	public class ProbeElm : CircuitElm
	{
		const int FLAG_SHOWVOLTAGE = 1;

		#region implemented abstract members of CircuitElm

		public override void UpdatePoints ()
		{
		}

		CircuitPoint center;
		CrossGraphics.Font _font = null;

		protected override void draw (IGraphics g)
		{
		}

		public override void getInfo (string[] arr)
		{
		}

		public override void setEditValue (int n, EditInfo ei)
		{
		}

		#endregion
	}
}
