/*
 * Models a fixed resistor. The value r is read after the base fields when loading, written back by
 * DumpValues and changed through edit field 0. stamp turns r into a conductance placed between the
 * two nodes, and calculateCurrent gets the current back from the solved node voltages by Ohm's
 * law. getInfo reports r and the power.
 */
using SimLib;
using CrossGraphics;

namespace Circuit.Elements
{
	public class ResistorElm : CircuitElm
	{
		protected const int FLAG_HIDE_VALUE = 4;

		const int FLAG_REVERSE_POLARITY = 8;

		/// <summary>
		/// Resistance in ohms. Elements built with the parameterless constructor keep 1000.
		/// </summary>
		protected double r = 1000;

		public ResistorElm ()
		{
		}

		public ResistorElm (CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base (sim, xa, ya, xb, yb, f)
		{
			// The single value after the base fields is the resistance, the same single value
			// DumpValues writes.
			r = st.nextTokenDouble ();
		}

		protected override System.Collections.Generic.IEnumerable<object> DumpValues ()
		{
			yield return r;
		}

		public override string DescriptionText {
			get {
				return Strings.SystemStrings ["Resistor"];
			}
		}

		public override string WikipediaUrl {
			get {
				return "Resistor";
			}
		}

		public double Resistance {
			get { return r; }
			set {
				r = value;
			}
		}

		public override bool IsPolarityReversible {
			get {
				return false;
			}
		}

		#region implemented abstract members of CircuitElm

		public override void UpdatePoints ()
		{
			base.UpdatePoints ();
			calcLeads (32);
		}

		protected override void draw (IGraphics g)
		{
			DrawRectangle (g);

			setBbox (point1, point2, circuitBase.CircuitSurface.LineWidth * 2f);
		}

		protected void DrawRectangle(IGraphics g) {
			g.SetColor (NeedsHighlight ? circuitBase.CircuitSurface.SelectColor : Color.DarkRed);
			// The body starts half the lead fraction of _dn along from _point, shifted half of
			// 4*_scale to the side. It spans the remaining (1 - VoltageLeadLengthRatio) of _dn
			// less half2Width at each end, and is 7*_scale thick.
			g.FillRect(_point.X + ((_dn * VoltageLeadLengthRatio + _perpendicularCos * 4 * _scale) / 2.0), _point.Y + ((_dn * VoltageLeadLengthRatio + _perpendicularSin * 4 * _scale) / 2.0), (_dn * (1 - VoltageLeadLengthRatio)) - half2Width * 2, 7 * _scale);

			g.SetColor (NeedsHighlight ? printableCheckItem.Checked ? Color.Black : circuitBase.CircuitSurface.SelectColor : Color.Black);
			// A 1*_scale stripe of the same length is laid over the body. It is black unless
			// highlighted while printableCheckItem is unchecked.
			g.FillRect(_point.X + (_dn * VoltageLeadLengthRatio + _perpendicularCos / 2 * 8 * _scale) / 2.0, _point.Y + (_dn * VoltageLeadLengthRatio + _perpendicularSin / 2 * 8 * _scale) / 2.0, (_dn * (1 - VoltageLeadLengthRatio)) - half2Width * 2, 1 * _scale);
		}

		public override void calculateCurrent ()
		{
			// For example, 5 V and 0 V across the default 1000 ohms gives 0.005 A.
			current = (_volts [0] - _volts [1]) / r;
		}

		public override void stamp ()
		{
			// Cached in a field and recomputed on every stamp; 1000 ohms gives 0.001 S.
			conductance = 1 / r;
			nodeMatrix.stampNonLinear (nodes [0]);
			nodeMatrix.stampNonLinear (nodes [1]);
			nodeMatrix.stampConductance (nodes [0], nodes [1], conductance);
		}

		public override void getInfo (string[] arr)
		{
			arr [0] = "resistor";
			getBasicInfo (arr);
			arr [3] = "R = " + Utils.getUnitText (r, CircuitElm.ohmString);
			arr [4] = "P = " + Utils.getUnitText (Power, "W");
		}

		double conductance;

		public override EditInfo getEditInfo (int n)
		{
			return n == 0 ? new EditInfo ("Resistance (ohms)", r) : null;
		}

		public override void setEditValue (int n, EditInfo ei)
		{
			if (n == 0) {
				// calculateCurrent uses the new r at once, but the conductance only changes at the
				// next stamp.
				r = ei.value;
			}
		}

		#endregion
	}
}
