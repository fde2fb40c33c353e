using CrossGraphics;

namespace Circuit.Elements
{
	public class XorGateElm : OrGateElm
	{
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
		#endregion
	}
}
