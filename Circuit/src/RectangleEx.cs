/*
 * Grows a rectangle in place so its edges reach a given point, keeping the area it already
 * covered.
 */
using System.Drawing;

namespace Circuit
{
	public static class RectangleEx
	{
		public static void ExpandToInclude(ref Rectangle box, CircuitPoint p)
		{
			box = Rectangle.FromLTRB(System.Math.Min(box.Left, p.X), System.Math.Min(box.Top, p.Y),
				System.Math.Max(box.Right, p.X), System.Math.Max(box.Bottom, p.Y));
		}
	}
}
