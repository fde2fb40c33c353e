// Stand-in for the CrossGraphics drawing library (namespace CrossGraphics): a button on a drawn surface. The stand-in
// draws no buttons, so none is ever touched and Clicked is never raised.
using System;

namespace CrossGraphics
{
	public class Button
	{
		public bool Visible { get; set; } = true;

		public event EventHandler Clicked { add { } remove { } }

		public Button (string title)
		{
		}
	}
}
