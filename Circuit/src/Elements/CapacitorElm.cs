using CrossGraphics;

namespace Circuit.Elements
{
	/// <summary>
	/// A capacitor as the parts list knows it: its capacitance and its symbol.
	/// </summary>
	public class CapacitorElm : CircuitElm
	{
		double capacitance = 1e-5;

		public CapacitorElm ()
		{
		}

		public override string DescriptionText {
			get {
				return Strings.SystemStrings ["Capacitor"];
			}
		}

		public override EditInfo getEditInfo (int n)
		{
			return n == 0 ? new EditInfo ("Capacitance (F)", capacitance) : null;
		}

		/// <summary>
		/// Two leads and, between them, two plates across the element.
		/// </summary>
		protected override void draw (IGraphics g)
		{
			calcLeads (8);
			DrawThickLine (g, point1, lead1);
			DrawThickLine (g, lead2, point2);
			DrawThickLine (g, InterpPoint (point1, point2, 0.5 - 4 / dn, 12), InterpPoint (point1, point2, 0.5 - 4 / dn, -12));
			DrawThickLine (g, InterpPoint (point1, point2, 0.5 + 4 / dn, 12), InterpPoint (point1, point2, 0.5 + 4 / dn, -12));
			setBbox (point1, point2, 12);
		}
	}
}
