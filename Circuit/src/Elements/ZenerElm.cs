/*
 * A diode drawn with a bent cathode bar that carries a Zener voltage alongside its forward drop.
 * Both values are saved, shown in the info panel and editable. The default constructor loads
 * default values, while the token constructor reads the Zener voltage after the base has taken its
 * values.
 */
using SimLib;
using CrossGraphics;

namespace Circuit.Elements
{
	public class ZenerElm : DiodeElm
	{
		CircuitPoint[] cathode;
		CircuitPoint[] wing;
		/// <summary>
		/// Zener voltage applied by ZenerSetup, along with the diode's default forward drop.
		/// </summary>
		const double default_zvoltage = 5.6;

		public ZenerElm ()
		{
			ZenerSetup ();
		}

		public ZenerElm (CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base (sim, xa, ya, xb, yb, f, st)
		{
			// Read last, matching its place after fwdrop in DumpValues.
			zvoltage = st.nextTokenDouble ();
		}

		protected override System.Collections.Generic.IEnumerable<object> DumpValues ()
		{
			yield return fwdrop;
			yield return zvoltage;
		}

		#region implemented abstract members of DiodeElm
		public override string DescriptionText {
			get {
				return Strings.SystemStrings["Zener Diode"];
			}
		}

		public override string WikipediaUrl {
			get {
				return "Zener_diode";
			}
		}

		void ZenerSetup() {
			fwdrop = Diode.defaultDropV;
			zvoltage = default_zvoltage;
		}

		public override void UpdatePoints ()
		{
			base.UpdatePoints ();
			// The cathode bar with its two wings, across lead2.
			cathode = new CircuitPoint[] { InterpPoint (point1, point2, (dn + 16) / (2 * dn), 8), InterpPoint (point1, point2, (dn + 16) / (2 * dn), -8) };
			// The wings end 6 and 10 pixels past the midpoint and 10 pixels out on opposite sides,
			// bending the bar's ends apart; with dn 64 they fall 38 and 42 pixels along.
			wing = new CircuitPoint[] { InterpPoint (point1, point2, (dn + 12) / (2 * dn), 10), InterpPoint (point1, point2, (dn + 20) / (2 * dn), -10) };
		}
		#endregion

		#region implemented abstract members of CircuitElm

		protected override void draw (IGraphics g)
		{
			// The diode body is drawn first, then the bar and wings over it in gray.
			base.draw (g);
			g.DrawLine (Color.Gray, cathode [0].X, cathode [0].Y, cathode [1].X, cathode [1].Y);
			g.DrawLine (Color.Gray, cathode [0].X, cathode [0].Y, wing [0].X, wing [0].Y);
			g.DrawLine (Color.Gray, cathode [1].X, cathode [1].Y, wing [1].X, wing [1].Y);
		}

		public override void getInfo (string[] arr)
		{
			arr [0] = "zener diode";
			// getBasicInfo runs after slot 0. The diode readings fill slots 5 to 7.
			getBasicInfo (arr);
			arr [5] = "V<sub>F</sub> = " + Utils.getVoltageText (fwdrop);
			arr [6] = "I<sub>F</sub> = " + Utils.getCurrentText (diode.Current);
			arr [7] = "V<sub>Z</sub> = " + Utils.getVoltageText (zvoltage);
		}

		public override EditInfo getEditInfo (int n)
		{
			// Only index 1 is replaced; index 0 and all other indices come from the base.
			return n == 1 ? new EditInfo ("Zener Voltage @ 5mA", zvoltage) : base.getEditInfo (n);
		}

		public override void setEditValue (int n, EditInfo ei)
		{
			// Index 0 edits the forward drop, index 1 the Zener voltage. Other indices are
			// ignored.
			if (n == 0) {
				fwdrop = ei.value;
			}
			if (n == 1) {
				zvoltage = ei.value;
			}
		}

		#endregion
	}
}
