/*
 * A view that draws a multimeter for one circuit element and reports taps on it. Setting Element
 * builds a new Multimeter, and Draw uses it, so Element must be set before the view draws. Start
 * schedules a repeating redraw and Stop cancels it and drops held touches. Touches are tracked and
 * hit-tested only while ToggleScopeValue has a handler. A hit raises that event with the element
 * and an id.
 */
using System;
using System.Linq;
using MonoTouch.UIKit;
using System.Drawing;
using MonoTouch.Foundation;
using CrossGraphics;

namespace Circuit.Touch
{
	public partial class MultimeterContent : PadContent
	{
		private Multimeter _mm;
		private NSTimer _updateTimer;
		readonly Touches atouches = new Touches ();

		public MultimeterContent ()
		{
		}

		public CircuitElm Element {
			get { return _mm == null ? null : _mm.Element; }
			set { _mm = new Multimeter { Element = value }; }
		}

		public void Start ()
		{
			// At 0.05 seconds, this asks for about twenty redraws a second. SetNeedsDisplay runs
			// on the main thread.
			_updateTimer = NSTimer.CreateRepeatingScheduledTimer (0.05, () => HandleUpdateTimer (this, EventArgs.Empty));
		}

		public void Stop ()
		{
			atouches.Clear ();
			if (_updateTimer != null) {
				_updateTimer.Invalidate ();
				_updateTimer.Dispose ();
				_updateTimer = null;
			}
		}

		public event Action<CircuitElm, int> ToggleScopeValue;

		public override void TouchesBegan (NSSet touches, UIEvent evt)
		{
			if (ToggleScopeValue != null) {
				var tt = evt.TouchesForView (this).OfType<UITouch> ().Select (x => new MultimeterTouch (x, this)).ToArray ();
				atouches.Add (tt);
				foreach (var touch in tt) {
					var res = _mm.HandleTouchPoint (touch.StartPoint);
					if (res.Element != null)
						ToggleScopeValue (res.Element, res.Id);
				}
			}
		}

		public override void TouchesEnded (NSSet touches, UIEvent evt)
		{
			if (ToggleScopeValue != null) {
				var tt = evt.TouchesForView (this).OfType<UITouch> ().ToArray ();
				atouches.RemoveMatching (tt);
			}
		}

		public override void TouchesCancelled (NSSet touches, UIEvent evt)
		{
            if (ToggleScopeValue != null) {
                var tt = evt.TouchesForView(this).OfType<UITouch> ().ToArray ();
				atouches.RemoveMatching (tt);
			}
		}

		public override void Draw (RectangleF rect)
		{
			base.Draw (rect);
			// The touch points currently held are passed to the multimeter, so it can draw them.
			_mm.Draw (new CGGraphics { Context = UIGraphics.GetCurrentContext () }, Bounds, atouches.Points);
		}

		void HandleUpdateTimer(object sender, EventArgs e)
		{
			InvokeOnMainThread (SetNeedsDisplay);
		}

		void HandleToggleScopeValue(CircuitElm elm, int id)
		{
			if (ToggleScopeValue != null)
				ToggleScopeValue (elm, id);
		}

		void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			InvokeOnMainThread (SetNeedsDisplay);
		}
	}
}
