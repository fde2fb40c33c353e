using CrossGraphics;

namespace Circuit.Elements
{
	/// <summary>
	/// Base of XorGateElm, which inherits this OR outline (UpdatePoints) unchanged.
	/// </summary>
	public class OrGateElm : GateElm
	{
		public OrGateElm ()
		{
		}

		public OrGateElm (CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base (sim, xa, ya, xb, yb, f, st)
		{
		}

		#region implemented abstract members of GateElm

		public override string DescriptionText {
			get {
				return "OR gate";
			}
		}

		public override string WikipediaUrl {
			get {
				return "OR_gate";
			}
		}

		protected override bool calcFunction ()
		{
			for (int i = 0; i != inputCount; i++)
				if (getInput (i))
					return true;
			return false;
		}

		/// <summary>
		/// The OR outline: a back curved into the body, and two sides curving from its corners to the
		/// tip at the gate's lead.
		/// </summary>
		public override void UpdatePoints ()
		{
			base.UpdatePoints ();
			const int n = 8;
			double len = gateLead.X == lead1.X && gateLead.Y == lead1.Y ? 0 : System.Math.Sqrt ((gateLead.X - lead1.X) * (gateLead.X - lead1.X) + (gateLead.Y - lead1.Y) * (gateLead.Y - lead1.Y));
			double h = 16 * (inputCount / 2) + 8, f0 = dn == 0 ? 0 : (dn - len) / (2 * dn);
			var pts = new System.Drawing.PointF [3 * n + 1];
			for (int i = 0; i <= n; i++) {
				double t = (double)i / n;
				pts [i] = Local (f0, len * t, -h * (1 - t * t));
				pts [n + i] = Local (f0, len * (1 - t), h * (1 - (1 - t) * (1 - t)));
				if (i < n)
					pts [2 * n + 1 + i] = Local (f0, len * 0.2 * (1 - (2 * t - 1) * (2 * t - 1)), h * (1 - 2 * t));
			}
			gatePoly = new Polygon (pts);
		}

		System.Drawing.PointF Local (double f0, double along, double side)
		{
			return InterpPoint (point1, point2, f0 + (dn == 0 ? 0 : along / dn), side);
		}
		#endregion
	}
}
