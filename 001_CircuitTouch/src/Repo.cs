using System;
using System.IO;
using System.Runtime.CompilerServices;
using SQLite;

namespace Circuit.Touch
{
	/// <summary>
	/// Holds the SQLite connection to the circuits database at _path.
	/// </summary>
	public class Repo : IDisposable
	{
		SQLiteConnection _db;
		object _lock;
		private static string _path;

		static Repo()
		{
			string dir = Environment.GetFolderPath (Environment.SpecialFolder.MyDocuments);
			// Computed once for all instances. The database sits in a "repo" subfolder of
			// Documents.
			_path = Path.Combine (dir, "repo/circuits.db");
		}

		public Repo (bool singleton)
		{
		}

		public void Dispose()
		{
		}

		protected virtual void Dispose(bool diposing)
		{
			
		}

		private void Initialize()
		{
		}

		private void LockedDeleteFile(CircuitFile f)
		{
		}

		public void DeleteFile(CircuitFile f)
		{
		}

		public void EmptyTrash()
		{
		}

		public void Save(CircuitFile file)
		{
		}

		public void Save(CircuitFile file, string title, string dump)
		{
		}

		public void Add(CircuitFile file)
		{
		}

		class IntId
		{
			public int Id { set { } }
		}
	}
}
