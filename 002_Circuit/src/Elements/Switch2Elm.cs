using CrossGraphics;
using SimLib;

namespace Circuit.Elements
{
	public class Switch2Elm : SwitchElm
	{
		const int FLAG_CENTER_OFF = 1;

		#region implemented abstract members of SwitchElm

		/// <summary>
		/// The empty toggle below replaces SwitchElm's wrap-around of position, so a tap never
		/// moves this switch.
		/// </summary>
		int link;

		public override string WikipediaUrl {
			get {
				return "SPDT";
			}
		}

		public override bool IsPolarityReversible {
			get {
				return false;
			}
		}

		CircuitPoint[] swposts;
		CircuitPoint[] swpoles;

		public override void UpdatePoints ()
		{
		}

		#endregion

		#region implemented abstract members of CircuitElm

		protected override void draw (CrossGraphics.IGraphics g)
		{
		}

		public override void calculateCurrent ()
		{
		}

		public override void stamp ()
		{
		}

		#endregion

		#region implemented abstract members of SwitchElm

		public override void toggle (System.Collections.Generic.IEnumerable<CircuitElm> elmList)
		{
		}

		#endregion

		public override void getInfo (string[] arr)
		{
		}

		public override void setEditValue (int n, EditInfo ei)
		{
		}
	}
}
