namespace Circuit.Elements
{
	/// <summary>
	/// One pin of a chip: where it sits on the chip's outline, what it does (input, output, power) and
	/// the logic level it carries.
	/// </summary>
	public class Pin
	{
		/// <summary>
		/// Place along its side, counted from the chip's top-left corner, and the side it is on
		/// (ChipElm.SideN, SideS, SideW, SideE).
		/// </summary>
		public int Pos, Side;
		public string Text;
		public bool Input, Output, IsPower, Clock, LineOver;

		/// <summary>
		/// Logic level: read from the post's voltage for an input, driven onto the post for an output.
		/// </summary>
		public bool Value;

		/// <summary>
		/// Voltage at the post, as last read by the chip.
		/// </summary>
		public double Voltage;
		public double Current;
		public int VoltSource;

		/// <summary>
		/// The post wires connect to, and the two ends of the line drawn for the pin (post and chip edge).
		/// </summary>
		public CircuitPoint Post, PostA, PostB, TextLoc;

		public Pin(int pos, int side, string text)
		{
			Pos = pos;
			Side = side;
			Text = text;
		}
	}
}
