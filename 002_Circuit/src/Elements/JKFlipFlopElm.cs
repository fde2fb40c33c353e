using CrossGraphics;

namespace Circuit.Elements
{
	/// <summary>
	/// Adds no pins and its execute step does nothing.
	/// </summary>
	public class JKFlipFlopElm : ChipElm
	{
		#region implemented abstract members of ChipElm

		protected override void CreatePins() {
			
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
		}
		#endregion
	}
}
