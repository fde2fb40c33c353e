namespace Circuit
{
	/// <summary>
	/// Integer point with public, writable X and Y fields.
	/// </summary>
	public class CircuitPoint
	{
		public int X, Y;
		public CircuitPoint ()
		{

		}



		public CircuitPoint(CircuitPoint o)
		{

		}

		public CircuitPoint(System.Drawing.PointF o)
		{

		}


		public CircuitPoint(int xx, int yy)
		{


		}
		public CircuitPoint(float xx, float yy)
		{


		}

		public void SetLocation(CircuitPoint other)
		{

		}
	}
}
