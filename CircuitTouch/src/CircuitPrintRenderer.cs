using System.Drawing;
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;

namespace Circuit.Touch
{
	public class CircuitPrintRenderer : UIPrintPageRenderer
	{
		readonly CirSim _circuit;
		readonly ExportOptions _options;

		public CircuitPrintRenderer (CirSim circuit, ExportOptions options)
		{
			_circuit = circuit;
			_options = options;
		}

		/// <summary>
		/// The circuit fits one page.
		/// </summary>
		public override int NumberOfPages {
			get { return 1; }
		}

		/// <summary>
		/// UIKit calls this once per page. contentRect is the printable area for that page.
		/// </summary>
		public override void DrawContentForPage (int index, RectangleF contentRect)
		{
			// The circuit is scaled to fit the page and drawn at its top left.
			var area = ExportDrawing.Area (_circuit, _options, null);
			var scale = System.Math.Min (contentRect.Width / area.Width, contentRect.Height / area.Height);
			var c = UIGraphics.GetCurrentContext ();
			c.SaveState ();
			c.TranslateCTM (contentRect.X, contentRect.Y);
			ExportDrawing.Draw (_circuit, _options, c, area, scale, null);
			c.RestoreState ();
		}
	}
}
