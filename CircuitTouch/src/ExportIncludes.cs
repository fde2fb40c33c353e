using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Circuit.Touch
{
	/// <summary>
	/// What an export draws of the circuit.
	/// </summary>
	public enum ExportIncludes
	{
		All,
	}

	/// <summary>
	/// JPEG images of the kinds of parts in a circuit, written to temporary files for a mail.
	/// </summary>
	public class ElementPartsListDump
	{
		public IEnumerable<FileInfo> BuildTmpFiles (CirSim circuit)
		{
			var dir = Path.Combine (Path.GetTempPath (), "parts-" + System.Guid.NewGuid ().ToString ("N"));
			Directory.CreateDirectory (dir);
			var files = new List<FileInfo> ();
			foreach (var kind in circuit.elmList.GroupBy (e => e.GetType ())) {
				var data = new PngExporter (circuit, new ExportOptions (), kind.First ()).Image ().AsJPEG ();
				var path = Path.Combine (dir, kind.Key.Name + ".jpg");
				File.WriteAllBytes (path, data.ToArray ());
				files.Add (new FileInfo (path));
			}
			return files;
		}
	}
}
