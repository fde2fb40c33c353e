/*
 * Declares a class with no state and no behavior.
 */
namespace Circuit
{
	public class LineSegment
	{
		public LineSegment ()
		{
		}
	}
}
