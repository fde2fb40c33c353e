using System.Collections.Generic;
using System.Linq;

namespace Circuit.Touch
{
	/// <summary>
	/// Binds one CircuitFile to the shared Repo behind ICircuitRepository.
	/// </summary>
	public class CircuitRepo : ICircuitRepository
	{
		Repo _repo;
		CircuitFile _file;

		public CircuitRepo(Repo repo, CircuitFile file)
		{
			_repo = repo;
			_file = file;
		}

        public string Name { set { _file.Name = value; _repo.Save (_file); } }
		
		/// <summary>
		/// The folders files are kept in, the trash left out.
		/// </summary>
		public IEnumerable<string> Folders {
			get {
				return _repo.Query<CircuitFile> ("select distinct Folder from CircuitFile where Folder is not null and Folder <> @p1 order by Folder",
					Repo.TrashFolder).Select (f => f.Folder);
			}
		}

        public string Folder { set { _file.Folder = value; _repo.Save (_file); } }

        public void Save(string editTitle, string prevState, string currentState)
        {
            _repo.Save (_file, editTitle, currentState);
        }

		/// <summary>
		/// Sharing is always reported as available.
		/// </summary>
		public bool CanShare { get { return true; } }

		public string AppId { get { return ""; } }

        public string CurrentRevisionDump {
            get {
                return _repo.Query<CircuitRevision> ("select * from CircuitRevision where Id = @p1", _file.CurrentRevisionId)
                    .Select (r => r.CircuitDump).FirstOrDefault ();
            }
        }

        /// <summary>
        /// Elements reach the store with the next saved revision of the whole dump; none is kept alone.
        /// </summary>
        public void AddElement(CircuitElm element)
        {
        }

        /// <summary>
        /// Undo is not kept here (CanUndo is false), so a finished action is not held.
        /// </summary>
        public void Register(AtomicAction action)
        {
        }

        /// <summary>
        /// Undo and redo are always reported as unavailable here.
        /// </summary>
        public bool CanUndo { get { return false; } }

        public bool CanRedo { get { return false; } }
	}
}
