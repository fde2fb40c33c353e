/*
 * Keeps circuit files and their revisions in one SQLite database at repo/circuits.db under the
 * documents folder. A single connection is shared, and every public method holds _lock while using
 * it, so calls from different threads run one at a time. Deleting takes two steps: DeleteFile
 * moves a file to the trash, and EmptyTrash removes trashed files together with their revisions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using SQLite;

namespace Circuit.Touch
{
	public class Repo : IDisposable
	{
		SQLiteConnection _db;
		object _lock;
		private static string _path;

		static Repo()
		{
			// The Create option makes the documents folder if it is missing. The static
			// constructor runs once, so every Repo shares this path.
			string dir = Environment.GetFolderPath (Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
			_path = Path.Combine (dir, "repo/circuits.db");
		}

		/// <summary>
		/// The folder a deleted file is moved to until EmptyTrash.
		/// </summary>
		public const string TrashFolder = "Trash";

		public Repo (bool singleton)
		{
			_lock = new object ();
			// The repo directory is made before opening, because the connection creates only the
			// database file and not its directory.
			Directory.CreateDirectory (Path.GetDirectoryName (_path));
			_db = new SQLiteConnection (_path, true);
			Initialize ();
		}

		public void Dispose()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing) {
				lock (_lock) {
					_db.Dispose ();
				}
			}
		}

		private void Initialize()
		{
			lock (_lock) {
				_db.CreateTable<CircuitFile> ();
				_db.CreateTable<CircuitRevision> ();
			}
		}

		private void LockedDeleteFile(CircuitFile f)
		{
			// Revisions are removed by CircuitFileId before the file row. This runs only inside
			// EmptyTrash, under its lock and transaction.
			_db.Execute ("delete from CircuitRevision where CircuitFileId = @p1", f.Id);
			_db.Delete (f);
		}

		public void DeleteFile(CircuitFile f)
		{
			lock (_lock) {
				// Only the folder changes, and the revisions stay. CircuitRepo.Folders leaves this
				// folder out.
				f.Folder = TrashFolder;
				_db.Update (f);
			}
		}

		public void EmptyTrash()
		{
			lock (_lock) {
				_db.RunInTransaction (() => {
					foreach (var f in _db.Query<CircuitFile> ("select * from CircuitFile where Folder = @p1", TrashFolder))
						LockedDeleteFile (f);
				});
			}
		}

		public void Save(CircuitFile file)
		{
			lock (_lock) {
				// Update matches the row on Id. A file never passed to Add changes no row. Id is
				// not auto-assigned, so the caller sets it before Add.
				_db.Update (file);
			}
		}

		/// <summary>
		/// Adds a titled revision of the dump and makes it the file's current revision.
		/// </summary>
		public void Save(CircuitFile file, string title, string dump)
		{
			lock (_lock) {
				_db.RunInTransaction (() => {
					var rev = new CircuitRevision {
						CircuitFileId = file.Id,
						CreatedTime = DateTime.UtcNow,
						CircuitDump = dump,
						Title = title,
					};
					// Insert sets rev.Id, so it must come before the file is pointed at the
					// revision. The transaction makes both writes land or neither.
					_db.Insert (rev);
					file.CurrentRevisionId = rev.Id;
					file.ModifiedTime = rev.CreatedTime;
					_db.Update (file);
				});
			}
		}

		public void Add(CircuitFile file)
		{
			lock (_lock) {
				_db.Insert (file);
			}
		}

		/// <summary>
		/// Reads rows (files or revisions) under the lock; values are passed as parameters @p1, @p2...
		/// </summary>
		public List<T> Query<T>(string sql, params object[] args) where T : new()
		{
			lock (_lock) {
				return _db.Query<T> (sql, args);
			}
		}

		class IntId
		{
			public int Id { set { } }
		}
	}
}
