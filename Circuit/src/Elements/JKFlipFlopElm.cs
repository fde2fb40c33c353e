using CrossGraphics;

namespace Circuit.Elements
{
	/// <summary>
	/// J, clock and K on the left, Q and not-Q on the right. On a rising clock edge J and K set (J),
	/// reset (K), toggle (both) or hold (neither) Q.
	/// </summary>
	public class JKFlipFlopElm : ChipElm
	{
		bool _lastClock;

		public JKFlipFlopElm ()
		{
			SetupPins ();
		}

		public JKFlipFlopElm (CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base (sim, xa, ya, xb, yb, f)
		{
			SetupPins ();
		}

		public override void reset ()
		{
			base.reset ();
			_lastClock = false;
		}

		#region implemented abstract members of ChipElm

		protected override void CreatePins() {
			sizeX = 2;
			sizeY = 3;
			pins = new Pin[] {
				new Pin (0, SideW, "J") { Input = true },
				new Pin (1, SideW, "CLK") { Input = true, Clock = true },
				new Pin (2, SideW, "K") { Input = true },
				new Pin (0, SideE, "Q") { Output = true },
				new Pin (2, SideE, "Q") { Output = true, LineOver = true },
			};
		}
		public override string DescriptionText {
			get {
				return "JK Flip Flop";
			}
		}
		public override string WikipediaUrl {
			get {
				return "JK_flip-flop";
			}
		}

		protected override void execute ()
		{
			bool clock = pins [1].Value;
			if (clock && !_lastClock) {
				bool j = pins [0].Value, k = pins [2].Value;
				pins [3].Value = j && k ? !pins [3].Value : j || (!k && pins [3].Value);
			}
			pins [4].Value = !pins [3].Value;
			_lastClock = clock;
		}
		#endregion
	}
}
