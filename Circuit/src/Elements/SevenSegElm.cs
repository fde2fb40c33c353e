using CrossGraphics;

namespace Circuit.Elements
{
	public class SevenSegElm : ChipElm
	{
		#region implemented abstract members of ChipElm

		public SevenSegElm ()
		{
			SetupPins ();
		}

		public SevenSegElm (CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base (sim, xa, ya, xb, yb, f)
		{
			SetupPins ();
		}

		static readonly string[] _segNames = { "a", "b", "c", "d", "e", "f", "g", "dp" };

		/// <summary>
		/// Eight inputs on the left, segments a to g and the decimal point, lit while high.
		/// </summary>
		protected override void CreatePins() {
			sizeX = 4;
			sizeY = 8;
			pins = new Pin[8];
			for (int i = 0; i != 8; i++)
				pins [i] = new Pin (i, SideW, _segNames [i]) { Input = true };
		}

		/// <summary>
		/// Each pin's line (PostA to PostB) is its segment of the digit drawn in the box.
		/// </summary>
		public override void UpdatePoints ()
		{
			base.UpdatePoints ();
			int l = x + 8, r = x + 40, t = y, m = y + 56, b = y + 112;
			int[,] seg = { { l, t, r, t }, { r, t, r, m }, { r, m, r, b }, { l, b, r, b }, { l, m, l, b }, { l, t, l, m }, { l, m, r, m }, { r + 6, b, r + 8, b } };
			for (int i = 0; i != 8; i++) {
				pins [i].PostA = new CircuitPoint (seg [i, 0], seg [i, 1]);
				pins [i].PostB = new CircuitPoint (seg [i, 2], seg [i, 3]);
			}
		}

		public override string DescriptionText {
			get {
				return Strings.SystemStrings ["Seven Segment LEDs"];
			}
		}

		public override string WikipediaUrl {
			get {
				return "Seven-segment_display";
			}
		}

		protected override void draw (IGraphics g)
		{
			// Reads pins 0 through 7, so pins must hold at least eight entries.
			for (int i = 0; i != 8; i++) {
				setColor (g, i);
				g.DrawLine (pins[i].PostA, pins[i].PostB);
			}
		}

		void setColor (IGraphics g, int p)
		{
			// A pin whose value is true draws its segment bright green. Otherwise it is dark
			// green.
			g.SetColor (pins[p].Value
				? Color.Green
				: Color.DarkGreen);
		}
		#endregion


	}
}
