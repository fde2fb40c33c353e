using Circuit.Elements.Input;

namespace Circuit.Elements
{
	/// <summary>
	/// Overrides stamp and doStep with empty bodies and never calls the base, so VoltageElm's
	/// source stamping and waveform stepping never run for a rail.
	/// </summary>
	public class RailElm : VoltageElm
	{
		const int FLAG_CLOCK = 1;

		#region implemented abstract members of CircuitElm

		CircuitPoint _textPoint;

		public override void UpdatePoints ()
		{
		}

		protected override void draw (CrossGraphics.IGraphics g)
		{
		}

		public override void stamp ()
		{
		}

		public override void doStep ()
		{
		}

		public override void getInfo (string[] arr)
		{
		}

		#endregion

		protected CircuitPoint _cap0;
		protected CircuitPoint _cap1;
	}
}
