using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using MonoTouch.UIKit;

namespace Circuit.Touch
{
	/// <summary>
	/// The palette the Add item shows beside the canvas: a button for each element of the chosen category; a tap adds
	/// one to the circuit.
	/// </summary>
	public class AddElementView : UIView
	{
		public AddElementView ()
		{
			Frame = new RectangleF (0, 0, AddElementViewModel.MinWidth, 44);
			BackgroundColor = UIColor.White;
		}

		public CirSim Circuit { get; set; }
		public AddElementViewModel ViewModel { get; private set; }

		/// <summary>
		/// Where an added element is put, in canvas units, asked when it is added.
		/// </summary>
		public Func<PointF> DropPoint { get; set; }

		readonly UITextField _search = new UITextField ();

		/// <summary>
		/// A button for each category and the search field above the parts they choose; the list follows the choice.
		/// </summary>
		public void Show ()
		{
			if (ViewModel == null) {
				ViewModel = new AddElementViewModel (Theme.Current);
				ViewModel.PropertyChanged += (sender, e) => Show ();
				_search.EditingDidEnd += (sender, e) => ViewModel.SearchText = _search.Text;
			}
			foreach (var v in Subviews)
				v.RemoveFromSuperview ();
			var w = Frame.Width / 4;
			AddButton ("Basic", 0, 0, w, () => ViewModel.FilterBasic = true);
			AddButton ("Analog", w, 0, w, () => ViewModel.FilterAnalog = true);
			AddButton ("Silicon", 2 * w, 0, w, () => ViewModel.FilterSilicon = true);
			AddButton ("Digital", 3 * w, 0, w, () => ViewModel.FilterDigital = true);
			_search.Frame = new RectangleF (0, 44, Frame.Width, 44);
			AddSubview (_search);
			var y = 88f;
			foreach (var le in ViewModel.Elements) {
				var template = le.Element;
				AddButton (le.Name, 0, y, Frame.Width, () => Add (template));
				y += 44;
			}
			Frame = new RectangleF (Frame.X, Frame.Y, Frame.Width, y);
			Hidden = false;
		}

		void AddButton (string title, float x, float y, float width, Action tapped)
		{
			var b = UIButton.FromType (UIButtonType.System);
			b.SetTitle (title, UIControlState.Normal);
			b.Frame = new RectangleF (x, y, width, 44);
			b.TouchUpInside += (sender, e) => tapped ();
			AddSubview (b);
		}

		/// <summary>
		/// A copy of the template, read from its dump, joins the circuit at the drop point.
		/// </summary>
		void Add (CircuitElm template)
		{
			var p = DropPoint ();
			int x = Circuit.snapGrid ((int)p.X), y = Circuit.snapGrid ((int)p.Y);
			template.X2 = x + template.X2 - template.X;
			template.Y2 = y + template.Y2 - template.Y;
			if (template.X2 == x && template.Y2 == y)
				template.X2 = x + 64;
			template.X = x;
			template.Y = y;
			Circuit.ReadDump (template.Dump (), true, false);
			Circuit.MarkChanged ();
		}

		public void Hide ()
		{
			Hidden = true;
		}
	}

	/// <summary>
	/// The help shown while wiring; its Done button ends wiring.
	/// </summary>
	public class WiringView : UIView
	{
		public WiringView ()
		{
			Frame = new RectangleF (0, 0, 320, 88);
			BackgroundColor = UIColor.White;
			AddSubview (new UILabel (new RectangleF (8, 0, 304, 44)) {
				Text = "Drag from post to post to add a wire",
				BackgroundColor = UIColor.Clear,
			});
			var done = UIButton.FromType (UIButtonType.System);
			done.Frame = new RectangleF (8, 44, 304, 44);
			done.SetTitle ("Done", UIControlState.Normal);
			done.TouchUpInside += (sender, e) => {
				var d = Done;
				if (d != null)
					d (this, EventArgs.Empty);
			};
			AddSubview (done);
		}

		public event EventHandler Done;

		public void Show ()
		{
			Hidden = false;
		}

		public void Hide ()
		{
			Hidden = true;
		}
	}

	/// <summary>
	/// A toolbar item that shows when its mode is on, and may carry a menu of the actions it offers.
	/// </summary>
	public class SelectableButtonItem : UIBarButtonItem
	{
		public SelectableButtonItem ()
		{
			View = new UIView (new RectangleF (0, 0, 60, 44));
		}

		public bool Selected { get; set; }
		public IEnumerable Menu { get; set; }
		public UIView View { get; private set; }
	}

	/// <summary>
	/// The info and add buttons shown as one toolbar item.
	/// </summary>
	public class ElementEditorView : UIView
	{
		public ElementEditorView (UIButton goButton, UIButton addButton)
		{
			Frame = new RectangleF (0, 0, 60, 30);
			GoButton = goButton;
			AddButton = addButton;
			GoButton.Frame = new RectangleF (0, 0, 30, 30);
			AddButton.Frame = new RectangleF (30, 0, 30, 30);
			AddSubview (GoButton);
			AddSubview (AddButton);
		}

		public UIButton GoButton { get; private set; }
		public UIButton AddButton { get; private set; }
	}

	/// <summary>
	/// Shows a view as a controller, for popovers and windows.
	/// </summary>
	public class SimpleContentViewController : UIViewController
	{
		public SimpleContentViewController (UIView content)
		{
			View = content;
		}

		public IDock Dock { get; set; }
	}

	/// <summary>
	/// A hint over the status bar; a tap closes it.
	/// </summary>
	public class TouchOverlayView : UIViewController
	{
		readonly Action _closed;

		public TouchOverlayView (string text, Action closed)
		{
			_closed = closed;
			var label = new OverlayLabel (this) {
				Text = text,
				Lines = 2,
				BackgroundColor = UIColor.White,
				TextAlignment = UITextAlignment.Center,
			};
			View = label;
		}

		void Close ()
		{
			View.RemoveFromSuperview ();
			if (_closed != null)
				_closed ();
		}

		class OverlayLabel : UILabel
		{
			readonly TouchOverlayView _o;

			public OverlayLabel (TouchOverlayView o)
			{
				_o = o;
				UserInteractionEnabled = true;
			}

			public override void TouchesEnded (MonoTouch.Foundation.NSSet touches, UIEvent evt)
			{
				_o.Close ();
			}
		}
	}

	/// <summary>
	/// The canvas as the phone's screen holds it.
	/// </summary>
	public class PhoneCanvasView : CircuitViewCanvas
	{
	}

	/// <summary>
	/// What a touch on the canvas does to the circuit: a tap selects the element under it, and an element that takes
	/// touches (a switch) gets the touch; a drag draws a wire in Wire mode, and otherwise moves the selected elements
	/// when it starts on one of them.
	/// </summary>
	public class EditingMode
	{
		public CirSim Circuit { get; set; }
		public object Canvas { get; set; }
		public InteractionMode InteractionMode { get; set; }

		public event Action<CircuitElm> SelectedElementChanged;

		/// <summary>
		/// Raised as the selected elements start to move, move, and stand at their new place.
		/// </summary>
		public event Action<ElementsContainer> ShowContainer, ContainerMoved, HideContainer;

		PointF _start;
		ElementsContainer _moving;
		Size _offset;

		/// <summary>
		/// A finger down at p, in canvas units.
		/// </summary>
		public void TouchBegan (PointF p)
		{
			_start = p;
		}

		/// <summary>
		/// Outside Wire mode, a finger moved from a selected element takes the selected elements with it, by whole
		/// grid steps.
		/// </summary>
		public void TouchMoved (PointF p)
		{
			if (InteractionMode == InteractionMode.Wire)
				return;
			if (_moving == null) {
				if (!Circuit.Selection.Any (e => e.BoundingBox.Contains ((int)_start.X, (int)_start.Y)))
					return;
				_moving = new ElementsContainer (Circuit.Selection) { Position = _start };
				ShowContainer?.Invoke (_moving);
			}
			_offset = new Size (Circuit.snapGrid ((int)(p.X - _start.X)), Circuit.snapGrid ((int)(p.Y - _start.Y)));
			_moving.Position = p;
			_moving.MoveBy (_offset);
			ContainerMoved?.Invoke (_moving);
		}

		/// <summary>
		/// The finger lifted at p: moved elements stand at their new place; in Wire mode a wire joins the grid points
		/// nearest to where the finger went down and lifted.
		/// </summary>
		public void TouchEnded (PointF p)
		{
			if (_moving != null) {
				HideContainer?.Invoke (_moving);
				_moving = null;
				Circuit.Edit (() => {
					foreach (var e in Circuit.Selection) {
						e.X += _offset.Width;
						e.Y += _offset.Height;
						e.X2 += _offset.Width;
						e.Y2 += _offset.Height;
						e.UpdatePoints ();
					}
				});
				Circuit.MarkChanged ();
			} else if (InteractionMode == InteractionMode.Wire) {
				int x = Circuit.snapGrid ((int)_start.X), y = Circuit.snapGrid ((int)_start.Y);
				int x2 = Circuit.snapGrid ((int)p.X), y2 = Circuit.snapGrid ((int)p.Y);
				if (x == x2 && y == y2)
					return;
				Circuit.AddElement (new Elements.WireElm (Circuit, x, y, x2, y2, 0, null));
				Circuit.CleanupWiring ();
				Circuit.MarkChanged ();
			}
		}

		/// <summary>
		/// A tap at x, y in canvas units.
		/// </summary>
		public void Tap (float x, float y)
		{
			var elm = Circuit.elmList.LastOrDefault (e => e.BoundingBox.Contains ((int)x, (int)y));
			if (elm != null && elm.UserInteractionEnabled) {
				var touches = new [] { new CanvasTouch (0, Canvas, new PointF (x, y), DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ()) };
				elm.TouchesBegan (touches);
				touches [0].IsInactive = true;
				elm.TouchesEnded (touches);
				Circuit.MarkChanged ();
			}
			Circuit.mouseElm = elm;
			Circuit.selectedElements.Clear ();
			if (elm != null)
				Circuit.selectedElements.Add (elm);
			var h = SelectedElementChanged;
			if (h != null)
				h (elm);
		}

		public void EditSelectedElement ()
		{
			if (Circuit.mouseElm != null)
				Circuit.RequestElementEdit (Circuit.mouseElm);
		}

		/// <summary>
		/// A group of elements moved as one; it lists the lines its members cover.
		/// </summary>
		public class ElementsContainer : CircuitElm, IEnumerable<Member>
		{
			public PointF Position { get; set; }

			protected readonly List<Member> Members = new List<Member> ();

			public ElementsContainer (IEnumerable<CircuitElm> elms)
			{
				foreach (var e in elms) {
					var p = new Line { P1 = new PointF (e.X, e.Y), P2 = new PointF (e.X2, e.Y2) };
					Members.Add (new Member { p = p, p2 = p });
				}
			}

			/// <summary>
			/// Where each member moves to: its line moved by d.
			/// </summary>
			public void MoveBy (Size d)
			{
				foreach (var m in Members)
					m.p2 = new Line { P1 = m.p.P1 + d, P2 = m.p.P2 + d };
			}

			/// <summary>
			/// It never joins the circuit: the screen draws it (CircuitView's ElmsContainer).
			/// </summary>
			protected override void draw (CrossGraphics.IGraphics g)
			{
			}

			public IEnumerator<Member> GetEnumerator ()
			{
				return Members.GetEnumerator ();
			}

			IEnumerator IEnumerable.GetEnumerator ()
			{
				return GetEnumerator ();
			}
		}

		/// <summary>
		/// A member's line (p) and where it has been moved to (p2).
		/// </summary>
		public class Member
		{
			public Line p, p2;
		}

		public struct Line
		{
			public PointF P1, P2;

			public static SizeF operator - (Line a, Line b)
			{
				return new SizeF (a.P2.X - b.P1.X, a.P2.Y - b.P1.Y);
			}
		}
	}

	/// <summary>
	/// Works out the part of the canvas to zoom to so the whole circuit shows.
	/// </summary>
	public static class AutoZoomer
	{
		public enum Orientation
		{
			Default,
			Landscape,
		}

		const float Margin = 32;

		public static CratesAndBoxes get_best_bounds (CirSim circuit, Orientation orientation)
		{
			var r = circuit.CircuitBoundingBox;
			var box = new CratesAndBoxes {
				Left = r.Left - Margin,
				Top = r.Top - Margin,
				Width = r.Width + 2 * Margin,
				Height = r.Height + 2 * Margin,
			};
			// A landscape screen is 4:3, so a taller box is widened about its centre.
			if (orientation == Orientation.Landscape && box.Width < box.Height * 4 / 3) {
				var w = box.Height * 4 / 3;
				box.Left -= (w - box.Width) / 2;
				box.Width = w;
			}
			return box;
		}
	}

	/// <summary>
	/// A box on the canvas, in canvas units.
	/// </summary>
	public class CratesAndBoxes
	{
		public float Left, Top, Width, Height;
	}
}
