using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MonoTouch.UIKit;

namespace Circuit.Touch
{
	public partial class MultimeterContent
	{
		public CirSim Circuit { get; set; }

		public override float DesiredHeight {
			get { return _mm == null ? 100 : _mm.DesiredHeight; }
		}

		/// <summary>
		/// Between redraws the meter follows the selected element and reads its values again.
		/// </summary>
		public void RunInter ()
		{
			if (Circuit == null)
				return;
			var elm = Circuit.getMouseElm ();
			if (elm != null && elm != Element)
				Element = elm;
			if (_mm != null) {
				_mm.Update ();
				SetNeedsDisplay ();
			}
		}

		public void DismissPopovers (bool animated)
		{
			// The meter opens no popovers of its own; a touch it tracks ends with them.
			atouches.Clear ();
		}
	}

	/// <summary>
	/// A touch on the meter and where it started.
	/// </summary>
	public class MultimeterTouch
	{
		public MultimeterTouch (UITouch touch, UIView view)
		{
			Touch = touch;
			StartPoint = touch.LocationInView (view);
		}

		public UITouch Touch { get; private set; }
		public PointF StartPoint { get; private set; }
	}

	/// <summary>
	/// The touches on the meter that have not ended.
	/// </summary>
	public class Touches
	{
		readonly List<MultimeterTouch> _touches = new List<MultimeterTouch> ();

		public void Add (IEnumerable<MultimeterTouch> touches)
		{
			_touches.AddRange (touches);
		}

		public IEnumerable<MultimeterTouch> RemoveMatching (IEnumerable<UITouch> touches)
		{
			var ended = _touches.Where (t => touches.Contains (t.Touch)).ToList ();
			_touches.RemoveAll (ended.Contains);
			return ended;
		}

		public void Clear ()
		{
			_touches.Clear ();
		}

		/// <summary>
		/// Where the touches started.
		/// </summary>
		public IEnumerable<PointF> Points {
			get { return _touches.Select (t => t.StartPoint).ToList (); }
		}
	}
}
