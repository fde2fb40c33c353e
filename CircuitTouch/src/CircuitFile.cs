/*
 * A stored circuit file, one row of the CircuitFile table. Id is a string key the caller supplies.
 * CurrentRevisionId points at the CircuitRevision that holds the latest dump. Folder groups files,
 * and Repo.TrashFolder marks deleted ones. Each Indexed property gets a table index.
 */
using System;
using SQLite;

namespace Circuit.Touch
{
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

		[PrimaryKey]
		public string Id {
			get { return _id; }
			set { _id = value; }
		}

		public DateTime CreatedTime {
			get { return _createdTime; }
			set { _createdTime = value; }
		}

		public DateTime ModifiedTime {
			get { return _modifiedTime; }
			set { _modifiedTime = value; }
		}

		public string Name {
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// This property has no setter, so it is not a column and is never stored. A Name of "amp"
		/// gives "amp.txt".
		/// </summary>
		public string FileName {
			get { return Name + ".txt"; }
		}

		public string Description {
			get { return _desc; }
			set { _desc = value; }
		}

		[Indexed]
		public int CurrentRevisionId {
			get { return _currentRevId; }
			set { _currentRevId = value; }
		}
		
		[Indexed]
		public string Folder {
			get { return _folder; }
			set { _folder = value; }
		}
		
		[Indexed]
		public int ConvertedToFileSystem {
			get { return _converted; }
			set { _converted = value; }
		}
	}
}
