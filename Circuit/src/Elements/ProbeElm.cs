/*
 * Draws a probe between two posts, labelled "V" or, when the show-voltage flag bit is set, with
 * the live difference between its two posts; the edit dialog toggles that bit.
 */
using CrossGraphics;

namespace Circuit.Elements
{
	/// <summary>
	/// A voltmeter across its two posts; it carries no current.
	/// </summary>
	public class ProbeElm : CircuitElm
	{
		const int FLAG_SHOWVOLTAGE = 1;

		public ProbeElm ()
		{
		}

		public ProbeElm (CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base (sim, xa, ya, xb, yb, f)
		{
		}

		/// <summary>
		/// No pair of posts is reported as connected through the element.
		/// </summary>
		public override bool getConnection (int n1, int n2) => false;

		public override string DescriptionText {
			get {
				return Strings.SystemStrings ["Voltmeter/Scope Probe"];
			}
		}

		#region implemented abstract members of CircuitElm

		public override void UpdatePoints ()
		{
			base.UpdatePoints ();
			calcLeads (32);
			// The midpoint is where draw places its label.
			center = InterpPoint (point1, point2, 0.5);
		}

		CrossGraphics.Font _font = null;

		protected override void draw (IGraphics g)
		{
			DrawLead (g, point1, lead1);
			DrawLead (g, lead2, point2);
			if ((flags & FLAG_SHOWVOLTAGE) != 0) {
				// Post 0 minus post 1: posts at 5 V and 2 V read as 3 V.
				g.DrawString (Utils.getVoltageText (volts [0] - volts [1]), center.X, center.Y);
			} else {
				g.DrawString ("V", center.X, center.Y);
			}
			DrawPosts (g);
			setBbox (point1, point2, 8);
		}

		public override void getInfo (string[] arr)
		{
			arr [0] = "scope probe";
			arr [1] = "Vd = " + Utils.getVoltageText (volts [0] - volts [1]);
		}

		public override EditInfo getEditInfo (int n)
		{
			return n == 0 ? new EditInfo ("Show Voltage", (flags & FLAG_SHOWVOLTAGE) != 0) : null;
		}

		public override void setEditValue (int n, EditInfo ei)
		{
			if (n == 0) {
				// Only the show-voltage bit changes; other flag bits are kept.
				flags = ei.checkbox.Checked ? flags | FLAG_SHOWVOLTAGE : flags & ~FLAG_SHOWVOLTAGE;
			}
		}

		#endregion
	}
}
