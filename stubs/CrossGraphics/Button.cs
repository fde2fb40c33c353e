// Stand-in for the CrossGraphics drawing library (namespace CrossGraphics): a button on a drawn surface; a touch inside
// its frame while it is visible raises Clicked.
using System;
using System.Drawing;

namespace CrossGraphics
{
	public class Button
	{
		public string Title { get; set; }
		public RectangleF Frame { get; set; }
		public bool Visible { get; set; } = true;

		public event EventHandler Clicked;

		public Button (string title)
		{
			Title = title;
		}

		/// <summary>True, after raising Clicked, when p is inside the frame of a visible button.</summary>
		public bool HandleTouch (PointF p)
		{
			if (!Visible || !Frame.Contains (p))
				return false;
			Clicked?.Invoke (this, EventArgs.Empty);
			return true;
		}
	}
}
