// Plain stand-in for the iOS host's UIKit view controllers and tables (MonoTouch.UIKit): controllers own a view,
// navigation controllers keep a stack, a presented controller appears at once; tables ask their data source
// and delegate as the host would.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MonoTouch.Foundation;

namespace MonoTouch.UIKit
{
	public enum UITableViewStyle { Plain, Grouped }
	public enum UITableViewRowAnimation { Bottom = 4, Automatic = 100 }
	public enum UIPopoverArrowDirection { Up = 1 }

	public class UINavigationItem : NSObject
	{
		public string Title { get; set; }
		public UIBarButtonItem RightBarButtonItem { get; set; }

		public void SetRightBarButtonItem (UIBarButtonItem item, bool animated)
		{
			RightBarButtonItem = item;
		}
	}

	public class UIViewController : UIResponder
	{
		UIView _view;
		UINavigationItem _navigationItem;

		public UIView View {
			get {
				if (_view == null)
					LoadView ();
				return _view;
			}
			set { _view = value; }
		}

		public bool IsViewLoaded {
			get { return _view != null; }
		}

		public virtual void LoadView ()
		{
			_view = new UIView (UIScreen.MainScreen.Bounds);
		}

		public virtual void ViewWillAppear (bool animated) { }

		public virtual string Title { get; set; }

		public UINavigationItem NavigationItem {
			get { return _navigationItem ?? (_navigationItem = new UINavigationItem ()); }
		}

		public UINavigationController NavigationController { get; internal set; }

		public UIViewController PresentedViewController { get; private set; }

		UIViewController _presenting;

		/// <summary>Shows c over this controller: it appears at once.</summary>
		public void PresentViewController (UIViewController c, bool animated, Action completion)
		{
			PresentedViewController = c;
			c._presenting = this;
			c.View.Frame = UIScreen.MainScreen.Bounds;
			c.ViewWillAppear (animated);
			if (completion != null)
				completion ();
		}

		public void PresentModalViewController (UIViewController c, bool animated)
		{
			PresentViewController (c, animated, null);
		}

		/// <summary>Takes away the controller this one presents or, when it presents none, this one from its presenter.</summary>
		public void DismissViewController (bool animated, Action completion)
		{
			if (PresentedViewController == null && _presenting != null) {
				_presenting.DismissViewController (animated, completion);
				return;
			}
			if (PresentedViewController != null)
				PresentedViewController._presenting = null;
			PresentedViewController = null;
			if (completion != null)
				completion ();
		}
	}

	public class UINavigationController : UIViewController
	{
		readonly List<UIViewController> _stack = new List<UIViewController> ();

		public UINavigationController (UIViewController root)
		{
			PushViewController (root, false);
		}

		public bool NavigationBarHidden { get; set; }

		public UIViewController TopViewController {
			get { return _stack.LastOrDefault (); }
		}

		/// <summary>The view shows the top controller's view.</summary>
		public override void LoadView ()
		{
			base.LoadView ();
			if (TopViewController != null)
				Show (TopViewController, false);
		}

		void Show (UIViewController c, bool animated)
		{
			c.View.Frame = View.Bounds;
			View.AddSubview (c.View);
			c.ViewWillAppear (animated);
		}

		public void PushViewController (UIViewController c, bool animated)
		{
			var top = TopViewController;
			_stack.Add (c);
			c.NavigationController = this;
			if (IsViewLoaded) {
				if (top != null)
					top.View.RemoveFromSuperview ();
				Show (c, animated);
			}
		}

		public UIViewController PopViewControllerAnimated (bool animated)
		{
			if (_stack.Count <= 1)
				return null;
			var c = _stack [_stack.Count - 1];
			_stack.RemoveAt (_stack.Count - 1);
			c.NavigationController = null;
			if (IsViewLoaded) {
				c.View.RemoveFromSuperview ();
				Show (TopViewController, animated);
			}
			return c;
		}

		public UIViewController[] PopToRootViewController (bool animated)
		{
			var popped = new List<UIViewController> ();
			while (_stack.Count > 1)
				popped.Add (PopViewControllerAnimated (animated));
			return popped.ToArray ();
		}
	}

	public class UITableViewController : UIViewController
	{
		public UITableViewController () : this (UITableViewStyle.Plain)
		{
		}

		public UITableViewController (UITableViewStyle style)
		{
			TableView = new UITableView (UIScreen.MainScreen.Bounds, style);
			View = TableView;
		}

		public UITableView TableView { get; set; }
	}

	public class UITableView : UIScrollView
	{
		public UITableView (RectangleF frame, UITableViewStyle style) : base (frame)
		{
			RowHeight = 44;
			AllowsSelection = true;
		}

		public float RowHeight { get; set; }
		public UITableViewDataSource DataSource { get; set; }
		public new UITableViewDelegate Delegate {
			get { return base.Delegate as UITableViewDelegate; }
			set { base.Delegate = value; }
		}
		public UIView TableFooterView { get; set; }
		public UIView BackgroundView { get; set; }
		public bool AllowsSelection { get; set; }
		public bool AllowsSelectionDuringEditing { get; set; }
		public bool Editing { get; private set; }

		public void SetEditing (bool editing, bool animated)
		{
			Editing = editing;
		}

		public int NumberOfSections ()
		{
			return DataSource == null ? 0 : DataSource.NumberOfSections (this);
		}

		public int NumberOfRowsInSection (int section)
		{
			return DataSource == null ? 0 : DataSource.RowsInSection (this, section);
		}

		/// <summary>Asks the data source and delegate again, for each row's cell and height; ContentSize becomes the rows' heights plus header and footer.</summary>
		public void ReloadData ()
		{
			float h = 0;
			var ns = NumberOfSections ();
			for (var s = 0; s < ns; s++) {
				var nr = NumberOfRowsInSection (s);
				for (var r = 0; r < nr; r++) {
					// Every row's cell is requested here, unlike UIKit, which asks only for the
					// cells it shows.
					DataSource.GetCell (this, NSIndexPath.FromRowSection (r, s));
					h += Delegate != null ? Delegate.GetHeightForRow (this, NSIndexPath.FromRowSection (r, s)) : RowHeight;
				}
			}
			if (TableFooterView != null)
				h += TableFooterView.Frame.Height;
			ContentSize = new SizeF (Frame.Width, h);
		}

		public void ReloadRows (NSIndexPath[] atIndexPaths, UITableViewRowAnimation withRowAnimation)
		{
			// The paths and animation are ignored and the whole table is reloaded, whereas UIKit
			// reloads only the given rows.
			ReloadData ();
		}

		public void ReloadSections (NSIndexSet sections, UITableViewRowAnimation withRowAnimation)
		{
			// The given sections are ignored and the whole table is reloaded, unlike UIKit.
			ReloadData ();
		}
	}

	public enum UITableViewCellStyle { Default }
	public enum UITableViewCellAccessory { None, Checkmark = 3 }

	public class UITableViewCell : UIView
	{
		public UITableViewCell (UITableViewCellStyle style, string reuseIdentifier)
		{
			ContentView = new UIView ();
			AddSubview (ContentView);
			TextLabel = new UILabel ();
			ContentView.AddSubview (TextLabel);
		}

		public UIView ContentView { get; private set; }
		public UILabel TextLabel { get; private set; }
		public UITableViewCellAccessory Accessory { get; set; }
	}

	public abstract class UITableViewDataSource : NSObject
	{
		public virtual int NumberOfSections (UITableView tableView)
		{
			return 1;
		}

		public abstract int RowsInSection (UITableView tableView, int section);
		public abstract UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath);
	}

	public class UITableViewDelegate : UIScrollViewDelegate
	{
		public virtual float GetHeightForRow (UITableView tableView, NSIndexPath indexPath)
		{
			return tableView.RowHeight;
		}

		public virtual void RowSelected (UITableView tableView, NSIndexPath indexPath) { }
	}

	public class UIPopoverController : NSObject
	{
		/// <summary>
		/// The content controller is not kept, unlike UIKit, whose popover stores it as its
		/// ContentViewController.
		/// </summary>
		public UIPopoverController (UIViewController content)
		{
		}

		/// <summary>The user closing the popover raises it; the stand-in shows none, so it is never raised.</summary>
		public event EventHandler DidDismiss { add { } remove { } }

		/// <summary>The stand-in shows nothing, so there is nothing to take down.</summary>
		public void Dismiss (bool animated)
		{
		}
	}

	public class UIPopoverControllerDelegate : NSObject
	{
		public virtual void DidDismiss (UIPopoverController popoverController) { }
	}
}
