/*
 * A one-post source drawn as a lead from its post toward a label end. DC rails print their voltage
 * there and others draw a short cross bar. Each step recomputes the wave and updates the source.
 */
using Circuit.Elements.Input;

namespace Circuit.Elements
{
	/// <summary>
	/// A voltage source between ground and its one post.
	/// </summary>
	public class RailElm : VoltageElm
	{
		const int FLAG_CLOCK = 1;

		#region implemented abstract members of CircuitElm

		CircuitPoint _textPoint;

		public RailElm ()
		{
		}

		public RailElm (CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base (sim, xa, ya, xb, yb, f, st)
		{
		}

		public override int getPostCount () => 1;

		public override CircuitPoint GetPost (int n) => point1;

		/// <summary>
		/// The source's other side is ground, which is why only one post exists.
		/// </summary>
		public override bool hasGroundConnection (int n) => true;

		/// <summary>
		/// The voltage is measured from ground, so the post voltage alone is the delta.
		/// </summary>
		public override double getVoltageDelta () => volts [0];

		public override void UpdatePoints ()
		{
			base.UpdatePoints ();
			// The lead runs from the post to just short of the label at the other end.
			lead1 = InterpPoint (point1, point2, dn == 0 ? 0 : 1 - circleSize / dn);
			_textPoint = point2;
			// The bar ends sit 8 pixels either side of the lead's end.
			_cap0 = InterpPoint (point1, point2, dn == 0 ? 0 : 1 - circleSize / dn, 8);
			_cap1 = InterpPoint (point1, point2, dn == 0 ? 0 : 1 - circleSize / dn, -8);
		}

		protected override void draw (CrossGraphics.IGraphics g)
		{
			DrawLead (g, point1, lead1);
			if (IsDC) {
				g.DrawString (Utils.getVoltageText (maxValue + bias), _textPoint.X, _textPoint.Y);
			} else {
				DrawLead (g, _cap0, _cap1);
			}
			DrawPosts (g);
			setBbox (point1, point2, circleSize);
		}

		public override void stamp ()
		{
			// The first terminal is node 0 rather than a second post's node.
			nodeMatrix.stampVoltageSource (0, nodes [0], voltSource);
		}

		public override void doStep ()
		{
			ComputeWaveValue ();
			nodeMatrix.UpdateVoltageSource (0, nodes [0], voltSource, getVoltage ());
		}

		public override void getInfo (string[] arr)
		{
			base.getInfo (arr);
			arr [0] = "voltage rail";
		}

		#endregion

		protected CircuitPoint _cap0;
		protected CircuitPoint _cap1;
	}
}
