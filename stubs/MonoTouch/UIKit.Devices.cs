// Plain stand-in for the iOS host's screens, accelerometer, graphics contexts and printing (MonoTouch.UIKit).
// A test connects a second screen with UIScreen.Connect and removes it with Disconnect; it reports an acceleration
// with UIAccelerometer.SharedAccelerometer.Report; what is drawn is recorded by CGContext. The print controller
// (UIPrintInteractionController) prints at once on a stand-in printer of US Letter pages with half-inch margins: each
// page of its renderer is drawn into a recording CGContext, kept in Pages.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MonoTouch.CoreGraphics;
using MonoTouch.Foundation;

namespace MonoTouch.UIKit
{
	public class UIScreenMode : NSObject
	{
		public SizeF Size { get; internal set; }
	}

	public class UIScreen : NSObject
	{
		public static readonly string DidConnectNotification = "UIScreenDidConnectNotification";
		public static readonly string DidDisconnectNotification = "UIScreenDidDisconnectNotification";

		static readonly List<UIScreen> _screens = new List<UIScreen> { new UIScreen (new SizeF (768, 1024)) };

		UIScreen (SizeF size)
		{
			Bounds = new RectangleF (PointF.Empty, size);
			AvailableModes = new [] { new UIScreenMode { Size = size } };
			CurrentMode = AvailableModes [0];
		}

		public static UIScreen MainScreen {
			get { return _screens [0]; }
		}

		public static UIScreen[] Screens {
			get { lock (_screens) return _screens.ToArray (); }
		}

		public RectangleF Bounds { get; private set; }
		public UIScreenMode[] AvailableModes { get; private set; }
		public UIScreenMode CurrentMode { get; set; }

		/// <summary>Plugs in a screen of the given size (in points), and posts DidConnectNotification for it.</summary>
		public static UIScreen Connect (SizeF size)
		{
			var s = new UIScreen (size);
			lock (_screens)
				_screens.Add (s);
			NSNotificationCenter.DefaultCenter.PostNotificationName (DidConnectNotification, s);
			return s;
		}

		/// <summary>Unplugs this screen, and posts DidDisconnectNotification for it.</summary>
		public void Disconnect ()
		{
			lock (_screens)
				_screens.Remove (this);
			NSNotificationCenter.DefaultCenter.PostNotificationName (DidDisconnectNotification, this);
		}
	}

	public class UIAcceleration : NSObject
	{
		public double X { get; internal set; }
		public double Y { get; internal set; }
		public double Z { get; internal set; }
	}

	public class UIAccelerometerEventArgs : EventArgs
	{
		public UIAccelerometerEventArgs (UIAcceleration acceleration)
		{
			Acceleration = acceleration;
		}

		public UIAcceleration Acceleration { get; private set; }
	}

	public class UIAccelerometerDelegate : NSObject
	{
	}

	public class UIAccelerometer : NSObject
	{
		public static readonly UIAccelerometer SharedAccelerometer = new UIAccelerometer ();

		public UIAccelerometerDelegate Delegate { get; set; }
		public double UpdateInterval { get; set; }

		EventHandler<UIAccelerometerEventArgs> _acceleration;

		/// <summary>As on the host, the event cannot be had once an own delegate is set.</summary>
		public event EventHandler<UIAccelerometerEventArgs> Acceleration {
			add {
				if (Delegate != null)
					throw new InvalidOperationException ("Acceleration events would replace the delegate " + Delegate.GetType ());
				_acceleration += value;
			}
			remove { _acceleration -= value; }
		}

		/// <summary>The device reports a reading (in g): raises Acceleration with it.</summary>
		public void Report (double x, double y, double z)
		{
			var a = new UIAcceleration { X = x, Y = y, Z = z };
			var h = _acceleration;
			if (h != null)
				h (this, new UIAccelerometerEventArgs (a));
		}
	}

	/// <summary>The current drawing context of the thread, and image and PDF contexts (recording CGContexts).</summary>
	public static class UIGraphics
	{
		[ThreadStatic] static Stack<CGContext> _stack;
		[ThreadStatic] static NSMutableData _pdfData;

		static Stack<CGContext> Stack {
			get { return _stack ?? (_stack = new Stack<CGContext> ()); }
		}

		public static CGContext GetCurrentContext ()
		{
			return Stack.Count > 0 ? Stack.Peek () : null;
		}

		public static void PushContext (CGContext ctx)
		{
			Stack.Push (ctx);
		}

		public static void PopContext ()
		{
			if (Stack.Count > 0)
				Stack.Pop ();
		}

		public static void BeginImageContext (SizeF size)
		{
			PushContext (new CGContext { Size = size });
		}

		/// <summary>An image of what was drawn so far in the current image context.</summary>
		public static UIImage GetImageFromCurrentImageContext ()
		{
			var c = GetCurrentContext ();
			return c == null ? null : new UIImage (c);
		}

		public static void EndImageContext ()
		{
			PopContext ();
		}

		/// <summary>Starts a PDF context drawing pages of the given bounds; EndPDFContext writes its record into data.</summary>
		public static void BeginPDFContext (NSMutableData data, RectangleF bounds, NSDictionary documentInfo)
		{
			_pdfData = data;
			PushContext (new CGContext { Size = bounds.Size });
		}

		public static void BeginPDFPage ()
		{
			var c = GetCurrentContext ();
			c.Record ("BeginPage", c.Size);
		}

		/// <summary>Ends the PDF context: the stand-in's document is the text listing of what was drawn (see CGContext.ToString).</summary>
		public static void EndPDFContext ()
		{
			var c = GetCurrentContext ();
			PopContext ();
			if (_pdfData != null && c != null)
				_pdfData.AppendBytes (System.Text.Encoding.UTF8.GetBytes (c.ToString ()));
			_pdfData = null;
		}
	}

	public class UIPrintPageRenderer : NSObject
	{
		/// <summary>None without print formatters; a renderer that draws its own pages says how many.</summary>
		public virtual int NumberOfPages { get { return 0; } }

		public RectangleF PrintableRect { get; internal set; }

		public virtual void DrawContentForPage (int index, RectangleF contentRect) { }

		/// <summary>What the host does for each page when printing: draws its content into the current context.</summary>
		public virtual void DrawPage (int index, RectangleF printableRect)
		{
			DrawContentForPage (index, printableRect);
		}
	}

	public delegate void UIPrintInteractionCompletionHandler (UIPrintInteractionController printInteractionController, bool completed, NSError error);

	public class UIPrintInteractionController : NSObject
	{
		public static UIPrintInteractionController SharedPrintController { get; } = new UIPrintInteractionController ();

		public UIPrintPageRenderer PrintPageRenderer { get; set; }

		/// <summary>The pages of the last print, each the record of what was drawn on it.</summary>
		public readonly List<CGContext> Pages = new List<CGContext> ();

		/// <summary>Prints at once: each page of the renderer is drawn on a new page, inside its printable area.</summary>
		public bool Present (bool animated, UIPrintInteractionCompletionHandler completion)
		{
			var paper = new RectangleF (0, 0, 612, 792);
			PrintPageRenderer.PrintableRect = RectangleF.Inflate (paper, -36, -36);
			Pages.Clear ();
			for (var i = 0; i < PrintPageRenderer.NumberOfPages; i++) {
				UIGraphics.BeginImageContext (paper.Size);
				Pages.Add (UIGraphics.GetCurrentContext ());
				PrintPageRenderer.DrawPage (i, PrintPageRenderer.PrintableRect);
				UIGraphics.EndImageContext ();
			}
			return true;
		}
	}
}
