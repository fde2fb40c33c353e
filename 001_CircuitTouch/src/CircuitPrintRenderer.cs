using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;

namespace Circuit.Touch
{
	public class CircuitPrintRenderer : UIPrintPageRenderer
	{
		public CircuitPrintRenderer (CirSim circuit, ExportOptions options)
		{
		}

		/// <summary>
		/// UIKit calls this once per page. contentRect is the printable area for that page.
		/// </summary>
		public override void DrawContentForPage (int index, RectangleF contentRect)
		{
		}
	}
}
