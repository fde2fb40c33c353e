// Stand-in for the CrossGraphics drawing library (namespace CrossGraphics): a polygon is its list of corner points.
using System.Drawing;

namespace CrossGraphics
{
	public class Polygon
	{
		public readonly PointF[] Points;

		public Polygon (params PointF[] points)
		{
			Points = points;
		}
	}
}
