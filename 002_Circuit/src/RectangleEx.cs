using System.Drawing;

namespace Circuit
{
	public static class RectangleEx
	{
		/// <summary>
		/// Takes the rectangle by ref, so any change reaches the caller's variable.
		/// </summary>
		public static void ExpandToInclude(ref Rectangle box, CircuitPoint p)
		{

		}
	}
}
