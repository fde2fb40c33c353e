using System;
using System.Collections.Generic;
using System.Drawing;
using CrossGraphics;
using Color = CrossGraphics.Color;

namespace Circuit.Elements
{
	/// <summary>
	/// Base of the logic gates: inputCount inputs on the left, one output at the second point. An input
	/// above half the high voltage reads as high; the output is a voltage source at the high or the low
	/// voltage after calcFunction.
	/// </summary>
	public abstract class GateElm : CircuitElm
	{
		protected int inputCount = 2;
		protected double highVoltage = 5, lowVoltage = 0;
		protected bool lastOutput;
		protected CircuitPoint[] inPosts, inGates;
		protected Polygon gatePoly;
		protected CircuitPointD gateLead;

		protected GateElm() : base() { }

		protected GateElm(CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base(sim, xa, ya, xb, yb, f)
		{
			inputCount = st.nextTokenInt();
			highVoltage = st.nextTokenDouble();
			lowVoltage = st.nextTokenDouble();
			allocNodes();
		}

		protected override IEnumerable<object> DumpValues()
		{
			yield return inputCount;
			yield return highVoltage;
			yield return lowVoltage;
		}

		protected abstract bool calcFunction();

		protected bool getInput(int i) => volts[i] > (highVoltage + lowVoltage) / 2;

		public override int getPostCount() => inputCount + 1;

		public override int getVoltageSourceCount() => 1;

		public override bool getConnection(int n1, int n2) => false;

		public override bool hasGroundConnection(int n) => n == inputCount;

		public override CircuitPoint GetPost(int n) => n == inputCount ? point2 : inPosts != null && n < inPosts.Length ? inPosts[n] : point1;

		public override void stamp()
		{
			sim.stampVoltageSource(0, nodes[inputCount], voltSource);
		}

		public override void doStep()
		{
			lastOutput = calcFunction();
			sim.UpdateVoltageSource(0, nodes[inputCount], voltSource, lastOutput ? highVoltage : lowVoltage);
		}

		public override double getVoltageDelta() => volts[inputCount];

		/// <summary>
		/// Inputs spread across the gate's back, one pin spacing apart; the body takes the middle of the
		/// element, its lead ends at gateLead.
		/// </summary>
		public override void UpdatePoints()
		{
			base.UpdatePoints();
			int hs = 16;
			double ww = Math.Min(dn / 2, 24);
			calcLeads(ww * 2);
			gateLead = lead2;
			inPosts = new CircuitPoint[inputCount];
			inGates = new CircuitPoint[inputCount];
			int i0 = -inputCount / 2;
			for (int i = 0; i != inputCount; i++, i0++) {
				if (i0 == 0 && (inputCount & 1) == 0) {
					i0++;
				}
				inPosts[i] = InterpPoint(point1, point2, 0, hs * i0);
				inGates[i] = InterpPoint(point1, point2, (dn / 2 - ww) / dn, hs * i0);
			}
			setBbox(point1, point2, hs * (inputCount / 2 + 1));
		}

		protected override void draw(IGraphics g)
		{
			var color = NeedsHighlight ? Color.Blue : Color.Gray;
			for (int i = 0; i != inputCount; i++) {
				g.DrawLine(getInput(i) ? Color.Red : color, inPosts[i].X, inPosts[i].Y, inGates[i].X, inGates[i].Y);
			}
			g.DrawLine(lastOutput ? Color.Red : color, gateLead.X, gateLead.Y, point2.X, point2.Y);
			if (gatePoly != null) {
				g.DrawPolygon(color, gatePoly);
			}
			drawPosts(g);
		}

		public override void getInfo(string[] arr)
		{
			arr[0] = DescriptionText;
			arr[1] = "Vout = " + Utils.getVoltageText(volts[inputCount]);
			arr[2] = "Iout = " + Utils.getCurrentText(current);
		}

		public override EditInfo getEditInfo(int n)
		{
			if (n == 0) {
				return new EditInfo("Number of Inputs", inputCount) { IsIntegral = true };
			}
			if (n == 1) {
				return new EditInfo("High Voltage (V)", highVoltage);
			}
			return n == 2 ? new EditInfo("Low Voltage (V)", lowVoltage) : null;
		}

		/// <summary>
		/// 0: number of inputs (at least 1), 1: high voltage, 2: low voltage.
		/// </summary>
		public override void setEditValue(int n, EditInfo ei)
		{
			if (n == 0 && ei.Value >= 1) {
				inputCount = (int)ei.Value;
				allocNodes();
				UpdatePoints();
			}
			if (n == 1) {
				highVoltage = ei.Value;
			}
			if (n == 2) {
				lowVoltage = ei.Value;
			}
		}
	}
}
