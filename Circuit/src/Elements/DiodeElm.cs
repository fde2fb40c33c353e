/*
 * A nonlinear element whose physics all comes from a Diode helper. stamp configures the helper
 * with the forward drop and zvoltage and marks both nodes nonlinear. doStep gives it the voltage
 * from post 0 to post 1 on each iteration, and calculateCurrent asks it for the current at that
 * voltage. Only fwdrop is dumped and edited, so zvoltage stays 0 in this class.
 */
using System.Collections.Generic;
using CrossGraphics;

namespace Circuit.Elements
{
	/// <summary>
	/// A diode from post 0 (anode) to post 1 (cathode); ZenerElm adds the zener voltage.
	/// </summary>
	public class DiodeElm : CircuitElm
	{
		protected Diode diode = new Diode ();
		protected double fwdrop = Diode.defaultDropV;
		protected double zvoltage;

		public DiodeElm ()
		{
		}

		public DiodeElm (CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base (sim, xa, ya, xb, yb, f)
		{
			// Exactly one trailing token is read: the forward drop.
			fwdrop = st.nextTokenDouble ();
		}

		protected override IEnumerable<object> DumpValues ()
		{
			yield return fwdrop;
		}

		public override string DescriptionText {
			get {
				return Strings.SystemStrings ["Diode"];
			}
		}

		public override string WikipediaUrl {
			get {
				return "Diode";
			}
		}

		public override bool nonLinear () => true;

		public override void reset ()
		{
			base.reset ();
			diode.Reset ();
		}

		public override void stamp ()
		{
			// Setup runs on every stamp, so an edited fwdrop takes effect the next time the
			// circuit is stamped.
			diode.Setup (fwdrop, zvoltage);
			nodeMatrix.stampNonLinear (nodes [0]);
			nodeMatrix.stampNonLinear (nodes [1]);
		}

		public override void doStep ()
		{
			diode.DoStep (sim, nodes [0], nodes [1], volts [0] - volts [1]);
		}

		public override void calculateCurrent ()
		{
			current = diode.CalculateCurrent (volts [0] - volts [1]);
		}

		protected CircuitPoint[] poly;

		public override void UpdatePoints ()
		{
			base.UpdatePoints ();
			calcLeads (16);
			// The triangle's base has corners 8 units on either side of the post-to-post line, and
			// its tip lies on the line. With dn = 64, the base sits at fraction 48/128 = 0.375 and
			// the tip at 80/128 = 0.625.
			poly = new CircuitPoint[] { InterpPoint (point1, point2, (dn - 16) / (2 * dn), 8), InterpPoint (point1, point2, (dn - 16) / (2 * dn), -8), InterpPoint (point1, point2, (dn + 16) / (2 * dn)) };
		}

		protected override void draw (IGraphics g)
		{
			DrawLead (g, point1, lead1);
			DrawLead (g, lead2, point2);
			DrawPolygon (g, new Polygon (poly [0], poly [1], poly [2], poly [0]));
			DrawPosts (g);
			setBbox (point1, point2, 8);
		}

		public override void getInfo (string[] arr)
		{
			arr [0] = "diode";
			getBasicInfo (arr);
			arr [3] = "V<sub>F</sub> = " + Utils.getVoltageText (fwdrop);
		}

		public override EditInfo getEditInfo (int n)
		{
			// Only index 0 is editable, and every other index gives null.
			return n == 0 ? new EditInfo ("Fwd Voltage @ 1A", fwdrop) : null;
		}

		public override void setEditValue (int n, EditInfo ei)
		{
			if (n == 0) {
				fwdrop = ei.value;
			}
		}
	}
}
