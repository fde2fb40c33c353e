/*
 * An OR-shaped gate that outputs true when an odd number of its inputs are high.
 */
using CrossGraphics;

namespace Circuit.Elements
{
	public class XorGateElm : OrGateElm
	{
		public XorGateElm ()
		{
		}

		public XorGateElm (CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base (sim, xa, ya, xb, yb, f, st)
		{
		}

		#region implemented abstract members of GateElm
		public override string DescriptionText {
			get {
				return "XOR gate";
			}
		}
		public override string WikipediaUrl {
			get {
				return "XOR_gate";
			}
		}
		protected override bool calcFunction ()
		{
			// Three high inputs give true and two give false; with no inputs the result stays
			// false.
			bool f = false;
			for (int i = 0; i != inputCount; i++)
				f ^= getInput (i);
			return f;
		}
		#endregion
	}
}
