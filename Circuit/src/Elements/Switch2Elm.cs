/*
 * A single-pole switch whose common post 0 joins throw post 1 or throw post 2, or neither in the
 * centre-off position 2. That position exists only when the centre-off flag gives three positions.
 * Only the joined pair is stamped, as a small resistor. Toggling one switch copies its position to
 * others sharing its nonzero link.
 */
using CrossGraphics;
using SimLib;

namespace Circuit.Elements
{
	public class Switch2Elm : SwitchElm
	{
		const int FLAG_CENTER_OFF = 1;

		#region implemented abstract members of SwitchElm

		/// <summary>
		/// Switches with the same nonzero link move together.
		/// </summary>
		int link;

		public Switch2Elm ()
		{
		}

		/// <summary>
		/// Dump values: position, momentary, then the link group.
		/// </summary>
		public Switch2Elm (CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base (sim, xa, ya, xb, yb, f, st)
		{
			link = st.nextTokenInt ();
			// Flag bit 1 selects three positions; the default constructor keeps the base's two.
			posCount = (flags & FLAG_CENTER_OFF) != 0 ? 3 : 2;
		}

		protected override System.Collections.Generic.IEnumerable<object> DumpValues ()
		{
			foreach (var v in base.DumpValues ()) {
				yield return v;
			}
			// Written after the base values, matching the order the constructor reads them.
			yield return link;
		}

		public override int getPostCount () => 3;

		/// <summary>
		/// Post 0 is the common pole, posts 1 and 2 the two throws.
		/// </summary>
		public override CircuitPoint GetPost (int n) => n == 0 ? point1 : swposts [n - 1];

		public override bool getConnection (int n1, int n2)
		{
			if (position == 2) {
				return false;
			}
			// Position 0 joins posts 0 and 1, and position 1 joins posts 0 and 2; either order of
			// the pair matches.
			return (n1 == 0 && n2 == position + 1) || (n2 == 0 && n1 == position + 1);
		}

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
			base.UpdatePoints ();
			calcLeads (32);
			swposts = new CircuitPoint[] { InterpPoint (point1, point2, 1, openhs), InterpPoint (point1, point2, 1, -openhs) };
			// The pole points lie 16 pixels past the midpoint: with dn 64 the fraction is 96/128,
			// 48 pixels along. Index 2, on the axis, is the blade end for centre-off.
			swpoles = new CircuitPoint[] { InterpPoint (point1, point2, (dn + 32) / (2 * dn), openhs), InterpPoint (point1, point2, (dn + 32) / (2 * dn), -openhs), InterpPoint (point1, point2, (dn + 32) / (2 * dn)) };
		}

		#endregion

		#region implemented abstract members of CircuitElm

		protected override void draw (CrossGraphics.IGraphics g)
		{
			DrawLead (g, point1, lead1);
			for (int i = 0; i != 2; i++) {
				DrawLead (g, swpoles [i], swposts [i]);
			}
			// The blade points at the throw in use, or straight ahead when centre-off.
			DrawLead (g, lead1, swpoles [position]);
			DrawPosts (g);
			setBbox (point1, point2, openhs);
		}

		public override void calculateCurrent ()
		{
			current = position == 2 ? 0 : (volts [0] - volts [position + 1]) / ClosedResistance;
		}

		public override void stamp ()
		{
			if (position == 2) {
				return;
			}
			nodeMatrix.stampResistor (nodes [0], nodes [position + 1], ClosedResistance);
		}

		#endregion

		#region implemented abstract members of SwitchElm

		public override void toggle (System.Collections.Generic.IEnumerable<CircuitElm> elmList)
		{
			base.toggle (elmList);
			if (link == 0) {
				return;
			}
			foreach (var ce in elmList) {
				var s = ce as Switch2Elm;
				if (s != null && s != this && s.link == link) {
					// A linked switch with only two positions can't take position 2, so it falls
					// back to throw 1 (position 0).
					s.position = position < s.posCount ? position : 0;
				}
			}
		}

		#endregion

		public override void getInfo (string[] arr)
		{
			arr [0] = "switch (SPDT)";
			arr [1] = "I = " + Utils.getCurrentText (current);
			arr [2] = position == 2 ? "off" : "throw " + (position + 1);
		}

		public override EditInfo getEditInfo (int n)
		{
			if (n == 0) {
				var ei = new EditInfo ("Position");
				// The off choice is listed only for three-position switches, so the selected index
				// matches position.
				ei.Choice = posCount == 3 ? new Choice ("throw 1", "throw 2", "off") : new Choice ("throw 1", "throw 2");
				ei.Choice.SelectedIndex = position;
				return ei;
			}
			return n == 1 ? new EditInfo ("Switch Group", link) : null;
		}

		public override void setEditValue (int n, EditInfo ei)
		{
			if (n == 0) {
				base.setEditValue (n, ei);
			}
			if (n == 1) {
				// The value is truncated to an integer group number.
				link = (int)ei.Value;
			}
		}
	}
}
