/*
 * Turns a circuit into exported data. ExportOptions carries the choices, and Exporter holds the
 * circuit, the options and the shared scale rule. Each subclass asks ExportDrawing.Area which part
 * of the canvas to draw. It then opens a UIKit PDF or image context sized to that area times the
 * pixel scale, draws into it and closes it before wrapping the result in ExportedData.
 */
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
using System.Drawing;

namespace Circuit.Touch
{
	public class ExportOptions
	{
		public string FileFormat;
		public bool CropToCircuit;
		public bool BlackAndWhite;
		/// <summary>
		/// ExportDrawing draws the scopes only when this is All, which is the default.
		/// </summary>
		public ExportIncludes Includes = ExportIncludes.All;
	}

	public abstract class Exporter
	{
		ExportOptions _options;

		protected Exporter(CirSim circuit, ExportOptions options)
		{
			Circuit = circuit;
			Options = options;
		}

		public CirSim Circuit { get; private set; }
		public ExportOptions Options { get; private set; }

		public abstract ExportedData Export();

		const float UnitsToPixelsScale = 2.3438f;

		/// <summary>
		/// Output units per canvas unit at the given scale.
		/// </summary>
		protected float PixelScale (float scale)
		{
			// At scale 1, a drawn area 100 units wide becomes 234.38 output units. A PngExporter
			// with Scale 2 gives 468.76.
			return UnitsToPixelsScale * scale;
		}
	}

	public class PdfExporter : Exporter
	{
		public PdfExporter (CirSim circuit, ExportOptions options) : base (circuit, options)
		{
			DocumentInfo = new NSMutableDictionary ();
		}

		public NSMutableDictionary DocumentInfo { get; private set; }

		/// <summary>
		/// One page the size of the drawn area.
		/// </summary>
		public override ExportedData Export ()
		{
			var area = ExportDrawing.Area (Circuit, Options, null);
			var scale = PixelScale (1);
			var data = new NSMutableData ();
			// The page and the drawing use the same scale, so the area fills the page exactly.
			// DocumentInfo, which is empty unless the caller adds entries before Export, becomes
			// the PDF's document info.
			UIGraphics.BeginPDFContext (data, new RectangleF (0, 0, area.Width * scale, area.Height * scale), DocumentInfo);
			UIGraphics.BeginPDFPage ();
			ExportDrawing.Draw (Circuit, Options, UIGraphics.GetCurrentContext (), area, scale, null);
			UIGraphics.EndPDFContext ();
			return new ExportedData (data, "application/pdf", "pdf");
		}
	}

	public class PngExporter : Exporter
	{
		float _scale = 1;

		public PngExporter (CirSim circuit, ExportOptions options) : base (circuit, options)
		{
		}

		public PngExporter (CirSim circuit, ExportOptions options, CircuitElm specificElement) : this (circuit, options)
		{
			SpecificElement = specificElement;
		}

		public NSMutableDictionary DocumentInfo { get; private set; }

		public override ExportedData Export ()
		{
			return new ExportedData (Image ().AsPNG (), "image/png", "png");
		}

		/// <summary>
		/// The drawn area as an image, for an encoding of the caller's choice.
		/// </summary>
		public UIImage Image ()
		{
			var area = ExportDrawing.Area (Circuit, Options, SpecificElement);
			var scale = PixelScale (_scale);
			// Area and Draw both receive SpecificElement. When it is set, the image is sized to
			// that element's drawing alone.
			UIGraphics.BeginImageContext (new SizeF (area.Width * scale, area.Height * scale));
			ExportDrawing.Draw (Circuit, Options, UIGraphics.GetCurrentContext (), area, scale, SpecificElement);
			var image = UIGraphics.GetImageFromCurrentImageContext ();
			UIGraphics.EndImageContext ();
			return image;
		}

		/// <summary>
		/// Export only this thing instead of the whole circuit
		/// </summary>
		public CircuitElm SpecificElement { get; private set; }

		public float Scale { set { _scale = value; } }
	}
}
