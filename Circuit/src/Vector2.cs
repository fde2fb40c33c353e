/*
 * A mutable pair of floats; Length is the Euclidean distance from the origin.
 */
namespace Circuit
{
	public struct Vector2
	{
		public float X;
		public float Y;

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public float Length {
			get {
				return (float)System.Math.Sqrt(X * X + Y * Y);
			}
		}
	}
}
