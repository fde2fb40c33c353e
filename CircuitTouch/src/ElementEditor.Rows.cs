using System;
using MonoTouch.UIKit;

namespace Circuit.Touch
{
	/// <summary>
	/// The editor is what its rows edit: a change in a row is handed to the element.
	/// </summary>
	public partial class ElementEditor : IEditable
	{
		Dialog _dlg;
		Action<CircuitElm, int> _toggleScopeValue;

		public IEditable Circuit {
			get { return this; }
		}

		public void MarkChanged ()
		{
			foreach (var sec in _dlg.Sections)
				foreach (var row in sec.Cells)
					MultimeterEdit.Commit (row.Value);
		}

		void HandleDlgContentSizeChanged ()
		{
			OnContentSizeChanged ();
		}
	}
}
