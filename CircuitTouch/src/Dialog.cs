/*
 * A table view controller that shows DialogSection objects, one table section each, with each
 * section's Cells as rows. The nested DialogData and DialogDel read _sections directly for counts,
 * heights, cell views and taps. Add, Insert and Refresh reload the table and recompute
 * DesiredHeight, which tells the host through ContentSizeChanged when the height changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoTouch.UIKit;
using MonoTouch.Foundation;
using System.Drawing;

namespace Circuit.Touch
{
	public partial class Dialog : UITableViewController
	{
		List<DialogSection> _sections = new List<DialogSection> ();

		protected static readonly bool ios7 = false;

		IDialogHost _dialogHost;
		float _height;

		/// <summary>
		/// ios7 is false, so this is 40. DesiredHeight never drops below it, even when there are no
		/// rows.
		/// </summary>
		static readonly float MinHeight = ios7 ? 44 : 40;

		public Dialog (IDialogHost host)
		{
			_dialogHost = host;

			// The footer's 200 points of height count in TableView.ContentSize, and so in
			// DesiredHeight.
			TableView.TableFooterView = new UIView (new RectangleF (0, 0, 320, 200));

			this.TableView.DataSource = new DialogData (this);
			this.TableView.Delegate = new DialogDel (this);
		}

		public IDialogHost Host { get { return _dialogHost; } }
		public float DesiredHeight {
			get { return _height; }
			private set {
				// The event is raised only on a real change. A reload that leaves the height at 40
				// raises nothing.
				if (_height != value) {
					_height = value;
					var h = ContentSizeChanged;
					if (h != null)
						h ();
				}
			}
		}

		public override void ViewWillAppear(bool animated)
		{
 			base.ViewWillAppear (animated);
		}

		public void Add (DialogSection sec)
		{
			sec.Dialog = this;
			_sections.Add (sec);
			TableView.ReloadData ();
			this.DesiredHeight = Math.Max (TableView.ContentSize.Height, MinHeight);
		}

		public void Add (IEditable cir, bool showTitles, IEnumerable<EditInfo> eds)
		{
			var sec = new MultimeterEdit.EditSec (_dialogHost, cir, showTitles);
			sec.AddAll (eds);
			Add (sec);
		}

		public void Insert (int index, DialogSection sec)
		{
			sec.Dialog = this;
			_sections.Insert (index, sec);
			TableView.ReloadData ();
			this.DesiredHeight = Math.Max (TableView.ContentSize.Height, MinHeight);
		}

		public void Refresh ()
		{
			TableView.ReloadData ();
			this.DesiredHeight = Math.Max (TableView.ContentSize.Height, MinHeight);
		}

		class DialogDel : UITableViewDelegate
		{
			Dialog D;

			public DialogDel (Dialog d)
			{
				D = d;
			}

			public override float GetHeightForRow (UITableView tableView, NSIndexPath indexPath)
			{
				return D._sections [indexPath.Section].Cells [indexPath.Row].DesiredHeight;
			}

			public override void RowSelected (UITableView tableView, NSIndexPath indexPath)
			{
				// A cell can both push a child dialog on the navigation controller and run its
				// Selected callback. The row is reloaded after the callback so that it shows the
				// change.
				var vc = D._sections[indexPath.Section].Cells[indexPath.Row].Dialog;
				if (vc != null)
					D.NavigationController.PushViewController (vc, true);
				if (D._sections [indexPath.Section].Cells[indexPath.Row].Selected != null) {
					D._sections [indexPath.Section].Cells[indexPath.Row].Selected (indexPath);
					tableView.ReloadRows (new[] { indexPath }, UITableViewRowAnimation.Bottom);					
				}
			}
		}

		class DialogData : UITableViewDataSource
		{
			Dialog D;

			public DialogData (Dialog d)
			{
				D = d;
			}

			public override int NumberOfSections (UITableView tableView)
			{
				return D._sections.Count;
			}

			public override int RowsInSection (UITableView tableView, int section)
			{
				return D._sections [section].Cells.Count;
			}

			/// <summary>
			/// The row's element is the cell's content, as wide as the section.
			/// </summary>
			public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
			{
				var elem = D._sections [indexPath.Section].Cells [indexPath.Row];
				var cell = new UITableViewCell (UITableViewCellStyle.Default, null);
				// Cells are not reused. Each call wraps the element view in a new cell, sized to
				// the section's ContentWidth and the element's DesiredHeight. Adding the view to
				// the new ContentView takes it out of any cell it was in before.
				elem.Frame = new RectangleF (0, 0, elem.Section.ContentWidth, elem.DesiredHeight);
				cell.ContentView.AddSubview (elem);
				return cell;
			}
		}
	}
}
