/*
 * Draws a straight wire between its two posts and stamps it as a 0 V voltage source, using the one
 * source it reports. Flag bits chosen in the edit dialog add text at the centre: the first end's
 * voltage, and the wire's current 12 pixels below it.
 */
using CrossGraphics;

namespace Circuit.Elements
{
	public class WireElm : CircuitElm
	{
		#region implemented abstract members of CircuitElm

		const int FLAG_SHOWCURRENT = 1;
		const int FLAG_SHOWVOLTAGE = 2;
		bool autoRouted;

		public bool IsAutoRouted { set { autoRouted = value; } }

		public AutoRoute AutoRoute { get; set; }

		public WireElm ()
		{
		}

		public WireElm (CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base (sim, xa, ya, xb, yb, f)
		{
		}

		/// <summary>
		/// The single voltage source reserved here is the voltSource that stamp uses.
		/// </summary>
		public override int getVoltageSourceCount () => 1;

		CircuitPoint _innerPoint1;
		CircuitPoint _innerPoint2;

		public override void UpdatePoints ()
		{
			base.UpdatePoints ();
			_innerPoint1 = point1;
			_innerPoint2 = point2;
			// The arrow tip polygon is rebuilt each time the points change.
			CreateArrow ();
		}

		CircuitPoint _arrowPoint1;
		CircuitPoint _arrowPoint2;
		CircuitPoint _posArrowPoint1;
		CircuitPoint _posArrowPoint2;
		CircuitPoint _negArrowPoint1;
		CircuitPoint _negArrowPoint2;
		Polygon _posTip;
		Polygon _negTip;

		void CreateArrow() {
			const double length = 5.5;
			// The arrow is a quarter as wide as it is long: 5.5 by 1.375, tip at the origin.
			const double width = length / 4.0;

			_posTip = new Polygon(new CircuitPoint(0, 0), new CircuitPoint((float)-length, (float)-width), new CircuitPoint((float)-length, (float)width));
		}

		#endregion

		public override bool IsPolarityReversible {
			get {
				return false;
			}
		}

		protected override void draw (IGraphics g)
		{
			DrawLead (g, _innerPoint1, _innerPoint2);
			// The box is padded by 3 pixels around the wire.
			setBbox (point1, point2, 3);
			if ((flags & FLAG_SHOWVOLTAGE) != 0) {
				g.DrawString (Utils.getVoltageText (_volts [0]), center.X, center.Y);
			}
			// Current display is keyed to the shared ElementFlags bit, which ShowsCurrent and the
			// edit dialog also use.
			if ((flags & ElementFlags.FLAG_SHOWCURRENT) != 0) {
				g.DrawString (Utils.getCurrentText (current), center.X, center.Y + 12);
			}
			DrawPosts (g);
		}

		#region implemented abstract members of CircuitElm

		public override void stamp ()
		{
			// The wire is stamped as a 0 V voltage source between its two nodes, so its current
			// comes from the solved source current.
			nodeMatrix.stampVoltageSource (nodes [0], nodes [1], voltSource, 0);
		}

		#endregion

		/// <summary>
		/// Each setter flips only its own bit and leaves other flags as they were.
		/// </summary>
		public bool ShowsCurrent { set { flags = value ? flags | ElementFlags.FLAG_SHOWCURRENT : flags & ~ElementFlags.FLAG_SHOWCURRENT; } }

		public bool ShowsVoltage { set { flags = value ? flags | FLAG_SHOWVOLTAGE : flags & ~FLAG_SHOWVOLTAGE; } }

		public override void getInfo (string[] arr)
		{
			arr [0] = "wire";
			// A missing current is shown as 0.
			arr [1] = "I = " + Utils.getCurrentText (getCurrent ().GetValueOrDefault ());
			// Only the voltage at the first end is reported.
			arr [2] = "V = " + Utils.getVoltageText (_volts [0]);
		}

		/// <summary>
		/// Index 0 is the current checkbox and index 1 the voltage checkbox; any other index
		/// returns null.
		/// </summary>
		public override EditInfo getEditInfo (int n)
		{
			if (n == 0) {
				return new EditInfo ("Show Current", (flags & ElementFlags.FLAG_SHOWCURRENT) != 0);
			}
			return n == 1 ? new EditInfo ("Show Voltage", (flags & FLAG_SHOWVOLTAGE) != 0) : null;
		}

		public override void setEditValue (int n, EditInfo ei)
		{
			if (n == 0) {
				ShowsCurrent = ei.checkbox.Checked;
			}
			if (n == 1) {
				ShowsVoltage = ei.checkbox.Checked;
			}
		}


	}
}
