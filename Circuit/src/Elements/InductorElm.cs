using CrossGraphics;

namespace Circuit.Elements
{
	/// <summary>
	/// An inductor as the parts list knows it: its inductance and its symbol.
	/// </summary>
	public class InductorElm : CircuitElm
	{
		double inductance = 1;

		public InductorElm ()
		{
		}

		public override string DescriptionText {
			get {
				return Strings.SystemStrings ["Inductor"];
			}
		}

		public override EditInfo getEditInfo (int n)
		{
			return n == 0 ? new EditInfo ("Inductance (H)", inductance) : null;
		}

		/// <summary>
		/// Two leads and, between them, the coil drawn as a row of loops.
		/// </summary>
		protected override void draw (IGraphics g)
		{
			calcLeads (32);
			DrawThickLine (g, point1, lead1);
			DrawThickLine (g, lead2, point2);
			for (var i = 0; i < 4; i++) {
				var f = 0.5 + (i - 2) * 8 / dn;
				DrawThickLine (g, InterpPoint (point1, point2, f), InterpPoint (point1, point2, f + 4 / dn, 6));
				DrawThickLine (g, InterpPoint (point1, point2, f + 4 / dn, 6), InterpPoint (point1, point2, f + 8 / dn));
			}
			setBbox (point1, point2, 8);
		}
	}
}
