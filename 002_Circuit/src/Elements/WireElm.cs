using CrossGraphics;

namespace Circuit.Elements
{
	public class WireElm : CircuitElm
	{
		#region implemented abstract members of CircuitElm

		const int FLAG_SHOWCURRENT = 1;
		const int FLAG_SHOWVOLTAGE = 2;
		bool autoRouted;

		public bool IsAutoRouted { set { autoRouted = value; } }

		CircuitPoint _innerPoint1;
		CircuitPoint _innerPoint2;

		public override void UpdatePoints ()
		{
		}

		CircuitPoint _arrowPoint1;
		CircuitPoint _arrowPoint2;
		CircuitPoint _posArrowPoint1;
		CircuitPoint _posArrowPoint2;
		CircuitPoint _negArrowPoint1;
		CircuitPoint _negArrowPoint2;
		Polygon _posTip;
		Polygon _negTip;

		void CreateArrow() {
			const double length = 5.5;
			// The arrow is a quarter as wide as it is long: 5.5 by 1.375, tip at the origin.
			const double width = length / 4.0;

			_posTip = new Polygon(new CircuitPoint(0, 0), new CircuitPoint(-length, -width), new CircuitPoint(-length, width));
		}

		#endregion

		public override bool IsPolarityReversible {
			get {
				return false;
			}
		}

		protected override void draw (IGraphics g)
		{
		}

		#region implemented abstract members of CircuitElm

		public override void stamp ()
		{
			// The wire is stamped as a 0 V voltage source between its two nodes, so its current
			// comes from the solved source current.
			nodeMatrix.stampVoltageSource (nodes [0], nodes [1], voltSource, 0);
		}

		#endregion

		public bool ShowsCurrent { set { ElementFlags.flagsi (ElementFlags.FLAG_SHOWCURRENT, value ? 1 : 0); } }

		public bool ShowsVoltage { set { ElementFlags.flagsi (FLAG_SHOWVOLTAGE, value ? 1 : 0); } }

		public override void getInfo (string[] arr)
		{
			arr [0] = "wire";
			// A missing current is shown as 0.
			arr [1] = "I = " + Utils.getCurrentText (getCurrent ().GetValueOrDefault ());
			// Only the voltage at the first end is reported.
			arr [2] = "V = " + Utils.getVoltageText (_volts [0]);
		}

		public override void setEditValue (int n, EditInfo ei)
		{
		}


	}
}
