/*
 * A two-terminal switch whose position (0 open, 1 closed, wrapping at posCount) decides both the
 * stamp and the drawing. When closed it stamps a ClosedResistance resistor between its nodes, and
 * calculateCurrent divides by that same value. When open it stamps nothing and reports zero
 * current. A touch records the position at its start, toggles on release only if the position is
 * unchanged, and restores the position on cancel. toggle and the edit field both request a new
 * analysis.
 */
using System.Collections.Generic;
using CrossGraphics;

namespace Circuit.Elements
{
	public class SwitchElm : CircuitElm
	{
		bool momentary;

		/// <summary>
		/// posCount is 2 in both constructors; toggle wraps position back to 0 when it reaches
		/// posCount.
		/// </summary>
		protected int position, posCount;


		/// <summary>
		/// sps is the fixed start of the blade, sps2 its end (recomputed in each draw), and mp1/mp2
		/// copies of the two end points.
		/// </summary>
		CircuitPoint sps, sps2, mp1, mp2;

		/// <summary>
		/// A closed switch joins its posts through this resistance.
		/// </summary>
		protected const double ClosedResistance = 1e-3;

		/// <summary>
		/// Half the opening of the drawn switch, in pixels.
		/// </summary>
		protected const int openhs = 16;

		public SwitchElm ()
		{
			posCount = 2;
		}

		/// <summary>
		/// Dump values: position, then whether the switch is momentary.
		/// </summary>
		public SwitchElm (CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base (sim, xa, ya, xb, yb, f)
		{
			posCount = 2;
			position = st.nextTokenInt ();
			// bool.Parse accepts "true" or "false" in any case, matching what DumpValues writes.
			// Any other token throws a FormatException.
			momentary = bool.Parse (st.nextToken ());
		}

		protected override IEnumerable<object> DumpValues ()
		{
			yield return position;
			yield return momentary ? "true" : "false";
		}

		/// <summary>
		/// Every pair of posts counts as connected exactly when the switch is closed.
		/// </summary>
		public override bool getConnection (int n1, int n2) => position == 1;
		#region implemented abstract members of CircuitElm

		public override string DescriptionText {
			get {
				return Strings.SystemStrings["Switch"];
			}
		}

		public override string WikipediaUrl {
			get {
				return "Switch";
			}
		}

		protected bool IsMomentary { set { momentary = value; } }

		public override bool IsPolarityReversible {
			get {
				return false;
			}
		}

		public override void UpdatePoints ()
		{
			base.UpdatePoints ();
			calcLeads (32);
			// With dn = 100 the blade starts at (100-32)/200 = 0.34 along. draw puts its end at
			// 0.66, so the blade spans the middle 32 units.
			sps = InterpPoint (point1, point2, (dn - 32) / (2 * dn));
			mp1 = point1;
			mp2 = point2;
		}

		protected override void draw (IGraphics g)
		{
			// The blade runs from the first lead to the second when closed, or swings aside when open.
			sps2 = InterpPoint (point1, point2, (dn + 32) / (2 * dn), position == 1 ? 0 : openhs);
			DrawLead (g, mp1, lead1);
			DrawLead (g, lead2, mp2);
			DrawLead (g, sps, sps2);
			DrawPosts (g);
			setBbox (point1, point2, openhs);
		}

		int _interactionStartPosition;

		public override bool UserInteractionEnabled {
			get {
				// A momentary switch takes touches even when the base would not.
				return momentary || base.UserInteractionEnabled;
			}
		}

		public override void TouchesBegan (CanvasTouch[] touches)
		{
			_interactionStartPosition = position;

			base.TouchesBegan (touches);
		}

		public override void TouchesEnded (CanvasTouch[] touches)
		{
			// Toggling only when the position is still what it was at touch start gives at most
			// one change per touch.
			if (_interactionStartPosition == position)
				toggle (circuitBase.ActiveElements);

			base.TouchesEnded (touches);
		}

		public override void TouchesCancelled (CanvasTouch[] touches)
		{
			position = _interactionStartPosition;
			base.TouchesCancelled (touches);
		}


		public override void calculateCurrent ()
		{
			// Closed, 1 V across ClosedResistance gives 1000 A.
			current = position == 1 ? (volts [0] - volts [1]) / ClosedResistance : 0;
		}

		public override void stamp ()
		{
			if (position == 1) {
				nodeMatrix.stampNonLinear (nodes [0]);
				nodeMatrix.stampNonLinear (nodes [1]);
				nodeMatrix.stampResistor (nodes [0], nodes [1], ClosedResistance);
			} else {
				// The open case zeroes current here as well as in calculateCurrent.
				current = 0;
			}
		}

		#endregion

		public virtual void toggle (IEnumerable<CircuitElm> elmList)
		{
			position++;
			// With posCount 2: 0 becomes 1, and 1 becomes 2, which wraps to 0.
			if (position >= posCount) {
				position = 0;
			}
			// The new position stamps differently, so the circuit is analysed again.
			circuitBase?.needAnalyze ();
		}

		public override void getInfo (string[] arr)
		{
			arr [0] = "switch";
			getBasicInfo (arr);
			arr [3] = position == 0 ? "open" : "closed";
		}

		public override EditInfo getEditInfo (int n)
		{
			if (n != 0) {
				return null;
			}
			var ei = new EditInfo ("Position");
			ei.Choice = new Choice ("open", "closed");
			// The choice indices match positions: 0 is "open", 1 is "closed".
			ei.Choice.SelectedIndex = position;
			return ei;
		}

		public override void setEditValue (int n, EditInfo ei)
		{
			if (n == 0) {
				position = ei.choice.SelectedIndex;
				circuitBase?.needAnalyze ();
			}
		}
	}
}
