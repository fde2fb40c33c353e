using System.Collections.Generic;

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

        public string Name { set { } }
		
		public IEnumerable<string> Folders { get { return null; } }

        public string Folder { set { } }

        public void Save(string editTitle, string prevState, string currentState)
        {
        }

		/// <summary>
		/// Sharing is always reported as available.
		/// </summary>
		public bool CanShare { get { return true; } }

		public string AppId { get { return ""; } }

        public string CurrentRevisionDump { get { return null; } }

        /// <summary>
        /// Undo and redo are always reported as unavailable here.
        /// </summary>
        public bool CanUndo { get { return false; } }

        public bool CanRedo { get { return false; } }
	}
}
