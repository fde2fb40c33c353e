/*
 * Placeholder table shown when no element is selected. It clears the table background, blocks
 * selection, and adds a large centred label giving the open document's name without extension
 * above a no-selection note.
 */
using System.Collections.Concurrent;
using System.IO;
using Circuit;
using MonoTouch.UIKit;
using MonoTouch.Foundation;
using CircuitLib;

namespace Circuit.Touch
{
	public class NoElementEditor : UITableViewController
	{
		UILabel noSel, text;

		public NoElementEditor ()
		{
			TableView.BackgroundColor = UIColor.Clear;
			TableView.BackgroundView = null;

			// The view is informational only; its rows cannot be selected.
			TableView.AllowsSelection = false;

			// App.Inst must exist at construction, because its Name is read here once and not
			// updated later.
			noSel = new UILabel () {
				Text = Path.GetFileNameWithoutExtension(App.Inst.Name) + "\nNo items selected",
				TextAlignment = UITextAlignment.Center,
				BackgroundColor = UIColor.Clear,
				LineBreakMode = UILineBreakMode.WordWrap,
				Font = UIFont.FromName ("Helvetica", 34),
			};
			text = new UILabel () {
				TextAlignment = UITextAlignment.Center,
				BackgroundColor = UIColor.Clear,
				Lines = 4,
			};
			View.AddSubview (noSel);
		}

		static bool ios7 = IOSVersion >= 7;
	}
}
