using System.Collections.Generic;
using CrossGraphics;

namespace Circuit.Elements
{
	public class SwitchElm : CircuitElm
	{
		bool momentary;

		protected int position, posCount;


		CircuitPoint sps, sps2, mp1, mp2;
		#region implemented abstract members of CircuitElm

		public override string DescriptionText {
			get {
				return Strings.SystemStrings["Switch"];
			}
		}

		public override string WikipediaUrl {
			get {
				return "Switch";
			}
		}

		/// <summary>
		/// A momentary switch accepts touches even when base.UserInteractionEnabled is false.
		/// </summary>
		protected bool IsMomentary { set { momentary = value; } }

		public override bool IsPolarityReversible {
			get {
				return false;
			}
		}

		public override void UpdatePoints ()
		{
		}

		protected override void draw (IGraphics g)
		{
		}

		int _interactionStartPosition;

		public override bool UserInteractionEnabled {
			get {
				return momentary || base.UserInteractionEnabled;
			}
		}

		public override void TouchesBegan (CanvasTouch[] touches)
		{
			// The position at touch start lets a finished touch toggle only if nothing else moved
			// it, and lets a cancel undo it.
			_interactionStartPosition = position;

			base.TouchesBegan (touches);
		}

		public override void TouchesEnded (CanvasTouch[] touches)
		{
			// Toggles only when the position is unchanged since the touch began.
			if (_interactionStartPosition == position)
				toggle (circuitBase.ActiveElements);

			base.TouchesEnded (touches);
		}

		public override void TouchesCancelled (CanvasTouch[] touches)
		{
			// A cancelled touch puts back the position from touch start.
			position = _interactionStartPosition;
			base.TouchesCancelled (touches);
		}


		public override void calculateCurrent ()
		{
		}

		public override void stamp ()
		{
			// Only position 1 stamps the nodes. Every other position reads zero current.
			if (position == 1) {
				nodeMatrix.stampNonLinear (nodes [0]);
				nodeMatrix.stampNonLinear (nodes [1]);
				current = nodeVoltages [0] - nodeVoltages [1];
			} else {
				current = 0;
			}
		}

		#endregion

		public virtual void toggle (IEnumerable<CircuitElm> elmList)
		{
			// Cycles through the positions. With posCount 2 it goes 0, 1, 0.
			position++;
			if (position >= posCount) {
				position = 0;
			}
		}

		public override void getInfo (string[] arr)
		{
			arr [0] = "switch";
			getBasicInfo (arr);
			// Any nonzero position reads as closed.
			arr [3] = position == 0 ? "open" : "closed";
		}

		public override void setEditValue (int n, EditInfo ei)
		{
			if (n == 0) {
				position = ei.choice.SelectedIndex;
			}
		}
	}
}
