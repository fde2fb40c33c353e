using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;

namespace Circuit.Touch
{
	/// <summary>
	/// Includes defaults to All. The other fields start as null or false.
	/// </summary>
	public class ExportOptions
	{
		public string FileFormat;
		public bool CropToCircuit;
		public bool BlackAndWhite;
		public ExportIncludes Includes = ExportIncludes.All;
	}

	/// <summary>
	/// Base for the PDF and PNG exporters. Export returns the data together with its MIME type and
	/// extension.
	/// </summary>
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
	}

	public class PdfExporter : Exporter
	{
		public NSMutableDictionary DocumentInfo { get; private set; }
	}

	public class PngExporter : Exporter
	{
		public NSMutableDictionary DocumentInfo { get; private set; }

		/// <summary>
		/// Export only this thing instead of the whole circuit
		/// </summary>
		public CircuitElm SpecificElement { get; private set; }

		public float Scale { set { } }
	}
}
