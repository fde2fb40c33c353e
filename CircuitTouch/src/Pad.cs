using System;
using System.Drawing;

using MonoTouch.UIKit;
using CrossGraphics;

namespace Circuit.Touch
{
	/// <summary>
	/// A panel docked over the canvas: a title bar with an optional Go view and a Done button, above its content.
	/// </summary>
	public class Pad : UIView
	{
		public const float TitleHeight = 32;

		readonly UILabel _title;
		readonly UIButton _doneButton;
		UIView _goButtonView;

		public Pad (string title, UIView content)
		{
			Content = content;
			BackgroundColor = UIColor.White;
			_title = new UILabel { Text = title, BackgroundColor = UIColor.Clear };
			AddSubview (_title);
			_doneButton = UIButton.FromType (UIButtonType.System);
			_doneButton.SetTitle ("Done", UIControlState.Normal);
			_doneButton.TouchUpInside += (sender, e) => OnClicked ();
			AddSubview (_doneButton);
			if (content != null)
				AddSubview (content);
		}

		public Pad (string title, UIViewController controller)
			: this (title, controller.View)
		{
			Controller = controller;
		}

		public UIView Content { get; private set; }
		public UIViewController Controller { get; private set; }

		/// <summary>
		/// Raised by a tap on the pad or on its Done button.
		/// </summary>
		public event EventHandler HandleClicked;
		public event EventHandler HandleSizeChanged;

		public bool DoneButtonVisible {
			get { return !_doneButton.Hidden; }
			set { _doneButton.Hidden = !value; }
		}

		public UIView GoButtonView {
			get { return _goButtonView; }
			set {
				if (_goButtonView != null)
					_goButtonView.RemoveFromSuperview ();
				_goButtonView = value;
				if (value != null)
					AddSubview (value);
				SetNeedsLayout ();
			}
		}

		/// <summary>
		/// The title bar and what the content asks for.
		/// </summary>
		public float PreferredHeight {
			get {
				var pc = Content as PadContent;
				return TitleHeight + (pc != null ? pc.DesiredHeight : 300);
			}
		}

		void OnClicked ()
		{
			var h = HandleClicked;
			if (h != null)
				h (this, EventArgs.Empty);
		}

		public override RectangleF Frame {
			get { return base.Frame; }
			set {
				var old = base.Frame;
				base.Frame = value;
				if (old.Size != value.Size) {
					var h = HandleSizeChanged;
					if (h != null)
						h (this, EventArgs.Empty);
				}
			}
		}

		public override void LayoutSubviews ()
		{
			var w = Bounds.Width;
			_doneButton.Frame = new RectangleF (w - 60, 0, 60, TitleHeight);
			var gw = _goButtonView == null ? 0 : TitleHeight;
			if (_goButtonView != null)
				_goButtonView.Frame = new RectangleF (w - 60 - gw, 0, gw, TitleHeight);
			_title.Frame = new RectangleF (8, 0, w - 68 - gw, TitleHeight);
			if (Content != null)
				Content.Frame = new RectangleF (0, TitleHeight, w, Math.Max (0, Bounds.Height - TitleHeight));
		}

		public override void TouchesEnded (MonoTouch.Foundation.NSSet touches, UIEvent evt)
		{
			OnClicked ();
		}
	}

	/// <summary>
	/// What a pad shows below its title bar.
	/// </summary>
	public class PadContent : UIView
	{
		public virtual float DesiredHeight {
			get { return 200; }
		}
	}

	/// <summary>
	/// Draws a scope of the circuit over the canvas; its pad holds the scope's controls.
	/// </summary>
	public class ScopeView : UIView
	{
		public const float MinHeight = 100;

		readonly UISlider _timeZoom;

		public ScopeView (RectangleF canvasFrame, Scope scope)
			: base (new RectangleF (0, 0, Math.Min (canvasFrame.Width, 300), MinHeight * scope.Height))
		{
			Scope = scope;
			BackgroundColor = UIColor.Clear;
			UserInteractionEnabled = false;
			var controls = new PadContent ();
			_timeZoom = new UISlider { Value = scope.Height - 1, Frame = new RectangleF (8, 8, 184, 30) };
			// The slider sets the scope's height from one to two minimum heights; the view and its trace follow.
			_timeZoom.ValueChanged += (sender, e) => {
				Scope.Height = 1 + _timeZoom.Value;
				Frame = new RectangleF (Frame.Location, new SizeF (Frame.Width, MinHeight * Scope.Height));
				var h = VerticalScaleChanged;
				if (h != null)
					h (this, EventArgs.Empty);
			};
			controls.AddSubview (_timeZoom);
			Pad = new Pad ("Scope", controls);
		}

		public Scope Scope { get; private set; }
		public Pad Pad { get; private set; }

		public event EventHandler VerticalScaleChanged;

		public void SetTimeZoomVisibility (bool visible)
		{
			_timeZoom.Hidden = !visible;
		}

		public override void Draw (RectangleF rect)
		{
			// The scope draws at its place on the canvas, so the view's origin is moved there.
			var c = UIGraphics.GetCurrentContext ();
			c.TranslateCTM (-Scope.Position.X, -Scope.Position.Y);
			Scope.Size = Bounds.Size;
			Scope.Draw (new CGGraphics { Context = c });
		}
	}

	public class PhoneScopeViewController : UIViewController
	{
	}
}
