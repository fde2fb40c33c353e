using CrossGraphics;

namespace Circuit.Elements
{
	public class SevenSegElm : ChipElm
	{
		#region implemented abstract members of ChipElm

		protected override void CreatePins() {
			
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
			g.SetColor (pins[p].value
				? Color.Green
				: Color.DarkGreen);
		}
		#endregion


	}
}
