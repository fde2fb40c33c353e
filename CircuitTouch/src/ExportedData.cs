using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace Circuit.Touch
{
	/// <summary>
	/// Represents the result of exporting a circuit.
	/// </summary>
	public class ExportedData
	{
		/// <summary>
		/// The value, MIME type and extension travel together so a consumer can name and tag the
		/// output.
		/// </summary>
		public ExportedData(NSObject value, string mime, string extension)
		{
			Value = value;
			MimeType = mime;
			Extension = extension;
		}

		public string MimeType { get; private set; }
		public string Extension { get; private set; }
		public NSObject Value { get; private set; }
	}
}
