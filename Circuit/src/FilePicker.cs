/*
 * Holds a chosen file path and the file-type filters offered when picking. Refresh is a flag that
 * callers set and read.
 */
using System.Collections.Generic;

namespace Circuit
{
	public class FilePicker
	{
		string _filePath;
		List<string> _fileTypeFilter;
		bool _refresh;

		public FilePicker(string filePath, params string[] filters)
		{

			this._filePath = filePath;
			// Copies the filters into a new list, so later changes to the array passed in do not
			// affect it.
			this._fileTypeFilter = new List<string>(filters);
		}

		public string FilePath {
			get { return this._filePath; }
			set { this._filePath = value; }
			

		}
		public List<string> FileTypeFilter {
			get { return this._fileTypeFilter; }
			private set {this._fileTypeFilter = value;}
		}

		public bool Refresh {
			get { return this._refresh; }
			set { this._refresh = value; }
		}
	}
}
