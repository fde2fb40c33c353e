using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
using MonoTouch.CoreText;
using System.Drawing;
using CrossGraphics;

namespace Circuit.Touch
{
	/// <summary>
	/// Draws a circuit for export and print: the area given, at the scale given, into a context.
	/// </summary>
	static class ExportDrawing
	{
		public static void Draw (CirSim circuit, ExportOptions options, CGContext context, RectangleF area, float scale, CircuitElm only)
		{
			context.SaveState ();
			context.ScaleCTM (scale, scale);
			context.TranslateCTM (-area.X, -area.Y);
			var g = new CGGraphics { Context = context, ViewScale = scale };
			// Black and white leaves out the voltage colours.
			var voltage = circuit.IsVoltageMode;
			if (options.BlackAndWhite)
				circuit.ShowVoltage = false;
			try {
				if (only != null) {
					only.Draw (g);
				} else {
					circuit.drawCircuit (g);
					if (options.Includes == ExportIncludes.All) {
						foreach (var scope in circuit.Scopes)
							scope.Draw (g);
					}
				}
			} finally {
				circuit.ShowVoltage = voltage;
				context.RestoreState ();
			}
		}
	}
}
