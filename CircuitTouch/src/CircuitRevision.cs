/*
 * One saved state of a circuit file: the full dump, the edit's title and the creation time.
 * CircuitFileId ties it to its file, and EmptyTrash deletes revisions by that column.
 */
using System;
using SQLite;

namespace Circuit.Touch
{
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
		/// The database assigns this value on Insert.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int Id {
			get { return _id; }
			set { _id = value; }
		}

		[Indexed]
		public string CircuitFileId {
			get { return _circuitFileId; }
			set { _circuitFileId = value; }
		}

		public DateTime CreatedTime {
			get { return _createdTime; }
			set { _createdTime = value; }
		}

		public string CircuitDump {
			get { return _circuitDump; }
			set { _circuitDump = value; }
		}
		
		public string Title {
			get { return _title; }
			set { _title = value; }
		}
	}
}
