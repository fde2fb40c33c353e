using System;
using System.Collections.Generic;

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
			SetLocation(o);
		}

		public CircuitPoint(System.Drawing.PointF o) : this(o.X, o.Y)
		{
		}


		public CircuitPoint(int xx, int yy)
		{
			X = xx;
			Y = yy;
		}
		public CircuitPoint(float xx, float yy) : this((int)Math.Round(xx), (int)Math.Round(yy))
		{
		}

		public void SetLocation(CircuitPoint other)
		{
			X = other.X;
			Y = other.Y;
		}

		/// <summary>
		/// The four points one grid unit away.
		/// </summary>
		public List<CircuitPoint> Neighbors => new List<CircuitPoint> {
			new CircuitPoint(X + 1, Y), new CircuitPoint(X - 1, Y), new CircuitPoint(X, Y + 1), new CircuitPoint(X, Y - 1)
		};

		public double Distance(CircuitPoint o)
		{
			return Math.Sqrt((double)(X - o.X) * (X - o.X) + (double)(Y - o.Y) * (Y - o.Y));
		}

		/// <summary>
		/// Points are equal when they stand at the same place, so a place keys one entry of a set.
		/// </summary>
		public override bool Equals(object obj) => obj is CircuitPoint p && p.X == X && p.Y == Y;

		public override int GetHashCode() => X * 7919 + Y;

		public static implicit operator System.Drawing.PointF(CircuitPoint p) => new System.Drawing.PointF(p.X, p.Y);
	}
}
