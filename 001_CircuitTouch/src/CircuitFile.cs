using System;
using SQLite;

namespace Circuit.Touch
{
	/// <summary>
	/// SQLite-net row for one circuit file. Revisions refer to it through their CircuitFileId.
	/// </summary>
	public class CircuitFile
	{
		string _id;
		DateTime _createdTime;
		DateTime _modifiedTime;
		string _name;
		string _desc;
		int _currentRevId;
		string _folder;
		int _converted;

		public CircuitFile ()
		{
		}

		/// <summary>
		/// String key supplied by the caller. It is not auto-incremented.
		/// </summary>
		[PrimaryKey]
		public string Id {
			set { _id = value; }
		}

		public DateTime CreatedTime {
			set { _createdTime = value; }
		}

		public DateTime ModifiedTime {
			set { _modifiedTime = value; }
		}

		public string Name {
			get { return _name; }
			set { _name = value; }
		}

		public string FileName {
			// For example, Name "amp" gives "amp.txt". A null Name gives ".txt".
			get { return Name + ".txt"; }
		}

		public string Description {
			set { _desc = value; }
		}

		[Indexed]
		public int CurrentRevisionId {
			set { _currentRevId = value; }
		}
		
		[Indexed]
		public string Folder {
			set { _folder = value; }
		}
		
		[Indexed]
		public int ConvertedToFileSystem {
			set { _converted = value; }
		}
	}
}
