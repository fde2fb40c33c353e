// Plain stand-in for the iOS host's UIKit (MonoTouch.UIKit): the application and its main loop start, views with
// their frames and subviews, controls a test can operate, controllers, screens and the accelerometer.
// Not a re-implementation of UIKit: nothing is shown; views are drawn into recording CGContexts.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using MonoTouch.CoreGraphics;
using MonoTouch.Foundation;
using MonoTouch.ObjCRuntime;

namespace MonoTouch.UIKit
{
	public class UIApplication : NSObject
	{
		public static readonly NSString LaunchOptionsUrlKey = new NSString ("UIApplicationLaunchOptionsURLKey");

		static UIApplication _shared = new UIApplication ();
		public static UIApplication SharedApplication { get { return _shared; } }

		internal readonly List<UIWindow> _windows = new List<UIWindow> ();

		public bool IdleTimerDisabled { get; set; }

		public UIWindow[] Windows {
			get { return _windows.ToArray (); }
		}

		static UIApplication ()
		{
			NSRunLoop.RoundDone += () => {
				foreach (var w in _shared._windows.ToList ())
					if (!w.Hidden)
						w.DisplayIfNeeded ();
			};
		}

		/// <summary>
		/// Creates the delegate class registered under delegateClassName, calls its FinishedLaunching (a first
		/// argument is handed over as the document to open, under LaunchOptionsUrlKey; when there is no such file,
		/// the host says so and ends with status 1 before the delegate is made), then runs the main loop on
		/// this thread: for ever, or for the seconds in the environment variable CIRCUIT_RUN_SECONDS, after which
		/// the delegate's WillTerminate is called and Main returns.
		/// </summary>
		public static void Main (string[] args, string principalClassName, string delegateClassName)
		{
			NSDictionary options = null;
			if (args != null && args.Length > 0) {
				if (!System.IO.File.Exists (args [0])) {
					Console.Error.WriteLine ("No such file: " + args [0]);
					Environment.Exit (1);
				}
				options = new NSDictionary ();
				options [LaunchOptionsUrlKey] = NSUrl.FromFilename (args [0]);
			}
			var type = Registrar.FindClass (delegateClassName, typeof (UIApplicationDelegate));
			if (type == null)
				throw new InvalidOperationException ("No class registered as " + delegateClassName);
			var app = SharedApplication;
			var del = (UIApplicationDelegate)Activator.CreateInstance (type);
			var until = DateTime.MaxValue;
			double secs;
			if (double.TryParse (Environment.GetEnvironmentVariable ("CIRCUIT_RUN_SECONDS"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out secs))
				until = DateTime.UtcNow.AddSeconds (secs);
			NSRunLoop.Main.Post (() => del.FinishedLaunching (app, options));
			NSRunLoop.Main.Run (until);
			del.WillTerminate (app);
		}

		/// <summary>
		/// Delivers the touches of an event as the host does: for each phase, to the recognizers of the touched views
		/// and their superviews that take them (ShouldReceiveTouch), then to the touched views' Touches* methods; once
		/// the touches end, the recognizers that are done are reset.
		/// </summary>
		public void SendEvent (UIEvent evt)
		{
			foreach (var g in evt.AllTouches.OfType<UITouch> ().GroupBy (t => new { t.View, t.Phase }).ToList ()) {
				var set = new NSSet (g.ToArray ());
				var view = g.Key.View;
				var rs = new List<UIGestureRecognizer> ();
				for (var v = view; v != null; v = v.Superview)
					rs.AddRange (v.GestureRecognizers.Where (r => r.Enabled && (r.ShouldReceiveTouch == null || g.All (t => r.ShouldReceiveTouch (r, t)))));
				foreach (var r in rs)
					Deliver (g.Key.Phase, set, evt, r.TouchesBegan, r.TouchesMoved, r.TouchesEnded, r.TouchesCancelled);
				Deliver (g.Key.Phase, set, evt, view.TouchesBegan, view.TouchesMoved, view.TouchesEnded, view.TouchesCancelled);
				foreach (var r in rs)
					if (g.Key.Phase >= UITouchPhase.Ended)
						r.ResetIfDone ();
			}
		}

		static void Deliver (UITouchPhase phase, NSSet set, UIEvent evt, Action<NSSet, UIEvent> began, Action<NSSet, UIEvent> moved, Action<NSSet, UIEvent> ended, Action<NSSet, UIEvent> cancelled)
		{
			switch (phase) {
			case UITouchPhase.Began: began (set, evt); break;
			case UITouchPhase.Moved: moved (set, evt); break;
			case UITouchPhase.Ended: ended (set, evt); break;
			case UITouchPhase.Cancelled: cancelled (set, evt); break;
			}
		}

		/// <summary>Calls the method of target exported under the action's selector, with sender (and the event) when it takes them.</summary>
		public bool SendAction (Selector action, NSObject target, NSObject sender, UIEvent forEvent)
		{
			if (target == null)
				return false;
			var m = Registrar.FindExport (target.GetType (), action.Name);
			if (m == null)
				throw new InvalidOperationException ("Unrecognized selector " + action.Name + " sent to " + target.GetType ().Name);
			try {
				m.Invoke (target, new object[] { sender, forEvent }.Take (m.GetParameters ().Length).ToArray ());
			}
			catch (TargetInvocationException ex) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (ex.InnerException).Throw ();
			}
			return true;
		}
	}

	public class UIApplicationDelegate : NSObject
	{
		public virtual UIWindow Window { get; set; }

		public virtual bool FinishedLaunching (UIApplication application, NSDictionary launchOptions)
		{
			return true;
		}

		public virtual void WillTerminate (UIApplication application)
		{
		}
	}

	public class UIDevice : NSObject
	{
		public static readonly UIDevice CurrentDevice = new UIDevice ();

		public string SystemVersion {
			get { return IOSVersion.ToString ("0.0", System.Globalization.CultureInfo.InvariantCulture); }
		}

		/// <summary>The stand-in host is an iPad.</summary>
		public UIUserInterfaceIdiom UserInterfaceIdiom { get { return UIUserInterfaceIdiom.Pad; } }
	}

	public enum UIUserInterfaceIdiom { Phone, Pad }

	public class UIResponder : NSObject
	{
		public virtual bool CanBecomeFirstResponder { get { return false; } }

		public virtual bool BecomeFirstResponder ()
		{
			return CanBecomeFirstResponder;
		}

		public virtual void TouchesBegan (NSSet touches, UIEvent evt) { }
		public virtual void TouchesMoved (NSSet touches, UIEvent evt) { }
		public virtual void TouchesEnded (NSSet touches, UIEvent evt) { }
		public virtual void TouchesCancelled (NSSet touches, UIEvent evt) { }

		public virtual void Cut (NSObject sender) { }
		public virtual void Copy (NSObject sender) { }
		public virtual void Paste (NSObject sender) { }
		public virtual void Delete (NSObject sender) { }
		public virtual void Select (NSObject sender) { }
		public virtual void SelectAll (NSObject sender) { }
	}

	[Flags]
	public enum UIAccessibilityTrait : long { None = 0, Button = 1, StaticText = 64 }

	public enum UIViewContentMode { Redraw = 3 }

	public class UIView : UIResponder
	{
		readonly List<UIView> _subviews = new List<UIView> ();
		RectangleF _frame;
		PointF _boundsOrigin;

		public UIView ()
		{
			Alpha = 1;
			UserInteractionEnabled = true;
			NeedsDisplay = true;
			NeedsLayout = true;
		}

		public UIView (RectangleF frame) : this ()
		{
			_frame = frame;
		}

		public virtual RectangleF Frame {
			get { return _frame; }
			set {
				if (_frame.Size != value.Size)
					NeedsLayout = true;
				_frame = value;
			}
		}

		public virtual RectangleF Bounds {
			get { return new RectangleF (_boundsOrigin, _frame.Size); }
			set {
				_boundsOrigin = value.Location;
				Frame = new RectangleF (_frame.Location, value.Size);
			}
		}

		public virtual bool Hidden { get; set; }
		public float Alpha { get; set; }
		public virtual UIColor BackgroundColor { get; set; }
		public UIColor TintColor { get; set; }
		public bool UserInteractionEnabled { get; set; }
		public bool IsAccessibilityElement { get; set; }
		public UIAccessibilityTrait AccessibilityTraits { get; set; }
		public UIViewContentMode ContentMode { get; set; }
		public UIView Superview { get; private set; }

		public UIView[] Subviews {
			get { return _subviews.ToArray (); }
		}

		public virtual void AddSubview (UIView view)
		{
			if (view.Superview != null)
				view.RemoveFromSuperview ();
			_subviews.Add (view);
			view.Superview = this;
			SetNeedsLayout ();
		}

		public virtual void RemoveFromSuperview ()
		{
			if (Superview != null) {
				Superview._subviews.Remove (this);
				Superview = null;
			}
		}

		public void BringSubviewToFront (UIView view)
		{
			if (_subviews.Remove (view))
				_subviews.Add (view);
		}

		/// <summary>True while the view waits to be drawn (as a new view does); the main loop draws it after its current round.</summary>
		public bool NeedsDisplay { get; private set; }
		public bool NeedsLayout { get; private set; }

		/// <summary>The context the view was last drawn into by the host: what Draw drew there.</summary>
		public CGContext LastDrawing { get; private set; }

		public virtual void SetNeedsDisplay ()
		{
			NeedsDisplay = true;
		}

		public virtual void SetNeedsLayout ()
		{
			NeedsLayout = true;
		}

		public void LayoutIfNeeded ()
		{
			if (NeedsLayout) {
				NeedsLayout = false;
				LayoutSubviews ();
			}
			foreach (var v in _subviews.ToList ())
				v.LayoutIfNeeded ();
		}

		public virtual void LayoutSubviews ()
		{
		}

		public virtual void Draw (RectangleF rect)
		{
		}

		/// <summary>What the host does for a view on screen: lays it out, then draws it and its subviews if asked to.</summary>
		public void DisplayIfNeeded ()
		{
			LayoutIfNeeded ();
			Display ();
		}

		void Display ()
		{
			if (Hidden)
				return;
			if (NeedsDisplay) {
				NeedsDisplay = false;
				var c = new CGContext { Size = Bounds.Size };
				UIGraphics.PushContext (c);
				try {
					Draw (Bounds);
				}
				finally {
					UIGraphics.PopContext ();
				}
				LastDrawing = c;
			}
			foreach (var v in _subviews.ToList ())
				v.Display ();
		}

		public PointF ConvertPointToView (PointF point, UIView toView)
		{
			var w = ToWindow (point);
			return toView == null ? w : toView.FromWindow (w);
		}

		PointF ToWindow (PointF p)
		{
			for (var v = this; v != null; v = v.Superview) {
				p = new PointF (p.X - v._boundsOrigin.X, p.Y - v._boundsOrigin.Y);
				if (!(v is UIWindow))
					p = new PointF (p.X + v._frame.X, p.Y + v._frame.Y);
			}
			return p;
		}

		PointF FromWindow (PointF p)
		{
			var o = ToWindow (PointF.Empty);
			return new PointF (p.X - o.X, p.Y - o.Y);
		}

		public static void Animate (double duration, Action animation)
		{
			animation ();
		}

		public static void Animate (double duration, Action animation, Action completion)
		{
			animation ();
			completion ();
		}

		public static void AnimateNotify (double duration, Action animation, Action<bool> completion)
		{
			animation ();
			completion (true);
		}

		readonly List<UIGestureRecognizer> _recognizers = new List<UIGestureRecognizer> ();

		public UIGestureRecognizer[] GestureRecognizers {
			get { return _recognizers.ToArray (); }
		}

		public void AddGestureRecognizer (UIGestureRecognizer r)
		{
			_recognizers.Add (r);
			r.View = this;
		}
	}

	public class UIWindow : UIView
	{
		public UIWindow (RectangleF frame) : base (frame)
		{
			UIApplication.SharedApplication._windows.Add (this);
		}

		public UIScreen Screen { get; set; }

		UIViewController _root;
		public UIViewController RootViewController {
			get { return _root; }
			set {
				if (_root != null)
					_root.View.RemoveFromSuperview ();
				_root = value;
				if (value != null) {
					value.View.Frame = Bounds;
					AddSubview (value.View);
				}
			}
		}

		public void MakeKeyAndVisible ()
		{
			Hidden = false;
		}
	}

	public class UIScrollView : UIView
	{
		PointF _contentOffset;
		float _zoomScale = 1;

		public UIScrollView (RectangleF frame) : base (frame) { MinimumZoomScale = MaximumZoomScale = 1; }

		public UIScrollViewDelegate Delegate { get; set; }
		public SizeF ContentSize { get; set; }
		public float MinimumZoomScale { get; set; }
		public float MaximumZoomScale { get; set; }

		/// <summary>Setting it tells the delegate, as a scroll does.</summary>
		public PointF ContentOffset {
			get { return _contentOffset; }
			set {
				_contentOffset = value;
				Bounds = new RectangleF (value, Bounds.Size);
				if (Delegate != null)
					Delegate.Scrolled (this);
			}
		}

		/// <summary>Zooms so that rect (in content coordinates) fills the view, within the zoom limits, and scrolls to it.</summary>
		public void ZoomToRect (RectangleF rect, bool animated)
		{
			var scale = Math.Min (Bounds.Width / rect.Width, Bounds.Height / rect.Height);
			if (float.IsNaN (scale) || float.IsInfinity (scale))
				scale = ZoomScale;
			ZoomScale = Math.Max (MinimumZoomScale, Math.Min (MaximumZoomScale, scale));
			ContentOffset = new PointF (rect.X * ZoomScale, rect.Y * ZoomScale);
		}

		/// <summary>Setting it tells the delegate, as a zoom does.</summary>
		public float ZoomScale {
			get { return _zoomScale; }
			set {
				_zoomScale = value;
				if (Delegate != null)
					Delegate.DidZoom (this);
			}
		}
	}

	public class UIScrollViewDelegate : NSObject
	{
		public virtual void Scrolled (UIScrollView scrollView) { }
		public virtual void DidZoom (UIScrollView scrollView) { }
	}

	public class UIColor : NSObject
	{
		/// <summary>The stand-in shows nothing, so a colour keeps no components.</summary>
		public static UIColor FromRGBA (float r, float g, float b, float a)
		{
			return new UIColor ();
		}

		/// <summary>The library's colours (CrossGraphics.Color, 0-255 channels) are taken where the host wants a UIColor.</summary>
		public static implicit operator UIColor (CrossGraphics.Color c)
		{
			return FromRGBA (c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f);
		}

		public static UIColor FromRGB (int r, int g, int b)
		{
			return FromRGBA (r / 255f, g / 255f, b / 255f, 1);
		}

		public static UIColor FromWhiteAlpha (float white, float alpha)
		{
			return FromRGBA (white, white, white, alpha);
		}

		public static UIColor White { get { return FromWhiteAlpha (1, 1); } }
		public static UIColor Black { get { return FromWhiteAlpha (0, 1); } }
		public static UIColor Clear { get { return FromWhiteAlpha (0, 0); } }
		public static UIColor Gray { get { return FromWhiteAlpha (0.5f, 1); } }
		public static UIColor DarkGray { get { return FromWhiteAlpha (1f / 3, 1); } }
		public static UIColor Red { get { return FromRGBA (1, 0, 0, 1); } }
	}

	public class UIFont : NSObject
	{
		/// <summary>The stand-in shows no text, so a font keeps neither name nor size.</summary>
		public static UIFont FromName (string name, float size)
		{
			return new UIFont ();
		}

		public static UIFont SystemFontOfSize (float size)
		{
			return FromName ("Helvetica", size);
		}
	}

	public class UIImage : NSObject
	{
		/// <summary>The image file, or null for an image drawn in an image context.</summary>
		readonly string _file;
		/// <summary>What was drawn to make the image, for an image from an image context.</summary>
		readonly CGContext _drawing;

		internal UIImage (CGContext drawing)
		{
			_drawing = drawing;
		}

		UIImage (string file)
		{
			_file = file;
		}

		/// <summary>The image in the file (relative names are looked up beside the program too), or null when there is none.</summary>
		public static UIImage FromFile (string filename)
		{
			if (filename == null)
				return null;
			if (System.IO.File.Exists (filename))
				return new UIImage (filename);
			var p = System.IO.Path.Combine (AppContext.BaseDirectory, filename);
			return System.IO.File.Exists (p) ? new UIImage (p) : null;
		}

		/// <summary>The stand-in's encoding: the file's bytes, or a text listing of the image's size and the drawing calls.</summary>
		public NSData AsPNG ()
		{
			if (_file != null)
				return NSData.FromFile (_file);
			return NSData.FromArray (System.Text.Encoding.UTF8.GetBytes ("Size " + _drawing.Size + "\n" + _drawing));
		}

		/// <summary>The stand-in's encoding, the same as AsPNG's.</summary>
		public NSData AsJPEG ()
		{
			return AsPNG ();
		}
	}
}
