using CrossGraphics;

namespace Circuit.Elements
{
	/// <summary>
	/// Base of XorGateElm, which inherits this empty UpdatePoints unchanged.
	/// </summary>
	public class OrGateElm : GateElm
	{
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

		public override void UpdatePoints ()
		{
		}
		#endregion
	}
}
