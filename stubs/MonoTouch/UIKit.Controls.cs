// Plain stand-in for the iOS host's UIKit controls (MonoTouch.UIKit): labels, buttons, switches, sliders, text fields,
// bar items and menus, touches and gesture recognizers. A test operates a control with SendActionForControlEvents
// (after setting On/Value/Text), a bar item with Tap(), and moves a touch with MoveTo.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using MonoTouch.Foundation;
using MonoTouch.ObjCRuntime;

namespace MonoTouch.UIKit
{
	public enum UITextAlignment { Left, Center, Right }
	public enum UILineBreakMode { WordWrap, TailTruncation = 4 }
	public enum UIControlState { Normal = 0 }
	[Flags]
	public enum UIControlEvent { TouchUpInside = 1 << 6, ValueChanged = 1 << 12, EditingDidEnd = 1 << 18 }
	public enum UIButtonType { Custom, System, InfoLight = 3, InfoDark, ContactAdd }
	public enum UITextBorderStyle { None, RoundedRect = 3 }
	public enum UITextAutocorrectionType { Default, No }
	public enum UITextAutocapitalizationType { None }
	public enum UITextFieldViewMode { Never, UnlessEditing = 2 }
	public enum UIBarButtonItemStyle { Plain }
	public enum UIBarButtonSystemItem { Done = 0, Add = 4, FixedSpace = 6 }
	public enum UIGestureRecognizerState { Possible, Began, Ended = 3, Cancelled, Failed, Recognized = Ended }

	public class UILabel : UIView
	{
		public UILabel () { }
		public UILabel (RectangleF frame) : base (frame) { }

		public string Text { get; set; }
		public UIColor TextColor { get; set; }
		public UIFont Font { get; set; }
		public UITextAlignment TextAlignment { get; set; }
		public UILineBreakMode LineBreakMode { get; set; }
		public int Lines { get; set; }
	}

	public class UIControl : UIView
	{
		public UIControl () { Enabled = true; }

		public bool Enabled { get; set; }

		public event EventHandler TouchUpInside;
		public event EventHandler ValueChanged;
		public event EventHandler EditingDidEnd;

		/// <summary>Raises the handlers of the given events, as a touch on the control would.</summary>
		public void SendActionForControlEvents (UIControlEvent events)
		{
			if ((events & UIControlEvent.TouchUpInside) != 0 && TouchUpInside != null)
				TouchUpInside (this, EventArgs.Empty);
			if ((events & UIControlEvent.ValueChanged) != 0 && ValueChanged != null)
				ValueChanged (this, EventArgs.Empty);
			if ((events & UIControlEvent.EditingDidEnd) != 0 && EditingDidEnd != null)
				EditingDidEnd (this, EventArgs.Empty);
		}
	}

	public class UIButton : UIControl
	{
		readonly Dictionary<UIControlState, string> _titles = new Dictionary<UIControlState, string> ();

		public static UIButton FromType (UIButtonType type)
		{
			return new UIButton ();
		}

		public void SetTitle (string title, UIControlState state)
		{
			_titles [state] = title;
		}

		public string Title (UIControlState state)
		{
			string t;
			return _titles.TryGetValue (state, out t) ? t : null;
		}

		/// <summary>The stand-in shows nothing, so the image is not kept.</summary>
		public void SetImage (UIImage image, UIControlState state)
		{
		}
	}

	public class UISwitch : UIControl
	{
		public UISwitch () { Frame = new RectangleF (0, 0, 51, 31); }

		public bool On { get; set; }
		public UIColor OnTintColor { get; set; }
	}

	public class UISlider : UIControl
	{
		public float Value { get; set; }
	}

	public class UITextField : UIControl
	{
		public string Text { get; set; }
		public UIColor TextColor { get; set; }
		public UIFont Font { get; set; }
		public UITextAlignment TextAlignment { get; set; }
		public UITextAutocorrectionType AutocorrectionType { get; set; }
		public UITextAutocapitalizationType AutocapitalizationType { get; set; }
		public UITextFieldViewMode ClearButtonMode { get; set; }
		public UITextFieldDelegate Delegate { get; set; }
	}

	public class UITextFieldDelegate : NSObject
	{
	}

	public class UIBarItem : NSObject
	{
		public UIBarItem () { Enabled = true; }

		public string Title { get; set; }
		public bool Enabled { get; set; }
	}

	public class UIBarButtonItem : UIBarItem
	{
		public UIBarButtonItem () { }

		public UIBarButtonItem (string title, UIBarButtonItemStyle style, EventHandler handler)
		{
			Title = title;
			Clicked += handler;
		}

		public UIBarButtonItem (UIImage image, UIBarButtonItemStyle style, EventHandler handler)
		{
			Clicked += handler;
		}

		public UIBarButtonItem (UIBarButtonSystemItem systemItem)
		{
		}

		public UIBarButtonItem (UIBarButtonSystemItem systemItem, EventHandler handler)
		{
			Clicked += handler;
		}

		public UIBarButtonItem (UIView customView)
		{
			CustomView = customView;
		}

		public float Width { get; set; }
		public UIView CustomView { get; set; }
		public UIColor TintColor { get; set; }
		public NSObject Target { get; set; }
		public Selector Action { get; set; }

		public event EventHandler Clicked;

		/// <summary>What a tap on the item does: raises Clicked, and sends Action to Target (the method exported under that selector); a disabled item does nothing.</summary>
		public void Tap ()
		{
			if (!Enabled)
				return;
			var c = Clicked;
			if (c != null)
				c (this, EventArgs.Empty);
			if (Action != null)
				UIApplication.SharedApplication.SendAction (Action, Target, this, null);
		}
	}

	public class UIMenuItem : NSObject
	{
		public UIMenuItem (string title, Selector action)
		{
			Title = title;
			Action = action;
		}

		public string Title { get; set; }
		public Selector Action { get; set; }
	}

	public class UIMenuController : NSObject
	{
		public static readonly UIMenuController SharedMenuController = new UIMenuController ();

		public UIMenuItem[] MenuItems { get; set; }
		public bool MenuVisible { get; set; }
		/// <summary>The stand-in shows no menu, so where it would point does not matter.</summary>
		public void SetTargetRect (RectangleF rect, UIView view)
		{
		}
	}

	public enum UITouchPhase { Began, Moved, Ended = 3, Cancelled }

	public class UITouch : NSObject
	{
		PointF _location;

		/// <summary>A touch beginning on view at location (in the view's coordinates), as the host would report it.</summary>
		public UITouch (UIView view, PointF location)
		{
			View = view;
			_location = location;
			Phase = UITouchPhase.Began;
		}

		public UIView View { get; private set; }
		public UITouchPhase Phase { get; set; }

		/// <summary>The finger moved to location (in the view's coordinates): the host reports the touch in the Moved phase.</summary>
		public void MoveTo (PointF location)
		{
			_location = location;
			Phase = UITouchPhase.Moved;
		}

		public PointF LocationInView (UIView view)
		{
			return view == null || view == View ? _location : View.ConvertPointToView (_location, view);
		}
	}

	public class UIEvent : NSObject
	{
		readonly UITouch[] _touches;

		public UIEvent (params UITouch[] touches)
		{
			_touches = touches;
		}

		public NSSet AllTouches {
			get { return new NSSet (_touches); }
		}

		/// <summary>The touches that began in view or one of its subviews.</summary>
		public NSSet TouchesForView (UIView view)
		{
			return new NSSet (_touches.Where (t => {
				for (var v = t.View; v != null; v = v.Superview)
					if (v == view)
						return true;
				return false;
			}).ToArray ());
		}
	}

	public delegate bool UITouchEventArgs (UIGestureRecognizer recognizer, UITouch touch);

	public class UIGestureRecognizer : NSObject
	{
		UITouch[] _touches = new UITouch[0];

		public UIGestureRecognizer () { Enabled = true; }

		public UIView View { get; internal set; }
		public bool Enabled { get; set; }
		/// <summary>Asked whether the recognizer takes a touch; null takes every touch.</summary>
		public UITouchEventArgs ShouldReceiveTouch { get; set; }

		public virtual UIGestureRecognizerState State { get; set; }

		/// <summary>Where the gesture's touches are (their centre), in view's coordinates.</summary>
		public PointF LocationInView (UIView view)
		{
			if (_touches.Length == 0)
				return PointF.Empty;
			var ps = _touches.Select (t => t.LocationInView (view)).ToList ();
			return new PointF (ps.Average (p => p.X), ps.Average (p => p.Y));
		}

		public virtual void Reset () { }
		public virtual void TouchesBegan (NSSet touches, UIEvent evt) { _touches = touches.OfType<UITouch> ().ToArray (); }
		public virtual void TouchesMoved (NSSet touches, UIEvent evt) { _touches = touches.OfType<UITouch> ().ToArray (); }
		public virtual void TouchesEnded (NSSet touches, UIEvent evt) { _touches = touches.OfType<UITouch> ().ToArray (); }
		public virtual void TouchesCancelled (NSSet touches, UIEvent evt) { _touches = touches.OfType<UITouch> ().ToArray (); }

		/// <summary>After a gesture ended, failed or was cancelled the host resets the recognizer.</summary>
		internal void ResetIfDone ()
		{
			if (State == UIGestureRecognizerState.Ended || State == UIGestureRecognizerState.Failed || State == UIGestureRecognizerState.Cancelled) {
				Reset ();
				State = UIGestureRecognizerState.Possible;
			}
		}
	}

	/// <summary>Recognizes a touch that ends near where it began, and then calls its action; as on iOS, a touch that moves
	/// more than 10 points away is no tap and the recognizer fails.</summary>
	public class UITapGestureRecognizer : UIGestureRecognizer
	{
		readonly Action<UITapGestureRecognizer> _action;
		PointF _began;

		public UITapGestureRecognizer (Action<UITapGestureRecognizer> action)
		{
			_action = action;
		}

		public override void TouchesBegan (NSSet touches, UIEvent evt)
		{
			base.TouchesBegan (touches, evt);
			_began = LocationInView (View);
		}

		public override void TouchesMoved (NSSet touches, UIEvent evt)
		{
			base.TouchesMoved (touches, evt);
			var p = LocationInView (View);
			if ((p.X - _began.X) * (p.X - _began.X) + (p.Y - _began.Y) * (p.Y - _began.Y) > 100)
				State = UIGestureRecognizerState.Failed;
		}

		public override void TouchesEnded (NSSet touches, UIEvent evt)
		{
			base.TouchesEnded (touches, evt);
			if (State == UIGestureRecognizerState.Possible) {
				State = UIGestureRecognizerState.Recognized;
				_action (this);
			}
		}
	}

	public class UIActionSheet : UIView
	{
	}
}
