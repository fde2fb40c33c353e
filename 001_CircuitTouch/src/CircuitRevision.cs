using System;
using SQLite;

namespace Circuit.Touch
{
	/// <summary>
	/// One saved state of a circuit file. It is indexed by CircuitFileId so a file's revisions can
	/// be looked up.
	/// </summary>
	public class CircuitRevision
	{
		int _id;
		string _circuitFileId;
		DateTime _createdTime;
		string _circuitDump;
		string _title;

		public CircuitRevision ()
		{
		}

		/// <summary>
		/// Assigned by SQLite when the row is inserted.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int Id {
			set { _id = value; }
		}

		[Indexed]
		public string CircuitFileId {
			set { _circuitFileId = value; }
		}

		public DateTime CreatedTime {
			set { _createdTime = value; }
		}

		public string CircuitDump {
			set { _circuitDump = value; }
		}
		
		public string Title {
			set { _title = value; }
		}
	}
}
