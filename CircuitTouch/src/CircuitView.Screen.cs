using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using MonoTouch.Foundation;
using MonoTouch.UIKit;
using CrossGraphics;
using MonoTouch.CoreGraphics;

namespace Circuit.Touch {

	public partial class CircuitView
	{
		EditingMode _editMode;
		OverlayState _overlay;
		Pad _elementEditorPad;
		Pad _noElementEditorPad;
		UINavigationController _elementEditorNav;
		CircuitElm _lastSelectedElement;
		IEnumerable<EditInfo> _lastSelectedProps;
		bool _redrawNeeded;
		MessageView _addViewHelpMessage;
		CirSim _joined;
		CircuitViewCanvas _externalCanvas;

		/// <summary>
		/// Updates per second of the running circuit; zero leaves the interval to the settings.
		/// </summary>
		public double DesiredUpdateFrequency { get; set; }

		/// <summary>
		/// While true the canvas is redrawn on every tick of the redraw timer, asked or not.
		/// </summary>
		public bool RedrawContinuously { get; set; }

		bool UseExternalScreens = true;

		RectangleF ToolbarFrame {
			get { return new RectangleF (0, Frame.Height - 44, Frame.Width, 44); }
		}

		public CircuitView (RectangleF frame)
			: base (frame)
		{
			_userInterfaceIdiom = UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone ? UserInterfaceIdiom.Phone : UserInterfaceIdiom.Pad;
			_pads = new List<Pad> ();
			_scopeViews = new List<ScopeView> ();
			_visibleMessageViews = new List<MessageView> ();
			_editMode = new EditingMode ();
			_editMode.SelectedElementChanged += elm => {
				SetScopeAutoElements ();
				SetNeedsDisplay ();
				UpdateUI ();
			};
			_editMode.ShowContainer += HandleModeShowContainer;
			_editMode.ContainerMoved += HandleModeContainerMoved;
			_editMode.HideContainer += HandleModeHideContainer;

			_container = new UIView (Bounds);
			AddSubview (_container);
			_canvas = new CircuitViewCanvas ();
			_canvas.Frame = Bounds;
			AddSubview (_canvas);
			_editMode.Canvas = _canvas;
			Delegate = new ScrollDel (this);

			_multimeter = new MultimeterContent ();
			_multimeter.ToggleScopeValue += Handle_multimeterToggleScopeValue;
			_multimeterPad = new Pad ("Meter", _multimeter) { Hidden = true, DoneButtonVisible = true };
			_multimeterPad.HandleClicked += (sender, e) => HideMultimeter ();
			AddPad (_multimeterPad);

			_addView = new AddElementView () { Hidden = true };
			_addViewHidden = true;
			AddSubview (_addView);

			_wiringView = new WiringView () { Hidden = true };
			AddSubview (_wiringView);

			_addViewHelpMessage = new MessageView (ToolbarFrame) {
				TextLabel = { Text = "Drag from post to post to add a wire" },
			};
			_addViewHelpMessage.Done += () => HideMessageView (_addViewHelpMessage);

			// Only a touch on the canvas is the canvas's; one on a pad or a palette is theirs.
			_editRecognizer = new EditGestureRecognizer { ShouldReceiveTouch = OnCanvas };
			AddGestureRecognizer (_editRecognizer);
			AddGestureRecognizer (new UITapGestureRecognizer (HandleTap) { ShouldReceiveTouch = OnCanvas });

			// Scope views of removed scopes go at the latest with the next tick.
			_removalTimer = NSTimer.CreateRepeatingScheduledTimer (1.0, EnsureViewsForScopes);
			_curFrameRate = NormalFps;
			_redrawTimer = NSTimer.CreateRepeatingScheduledTimer (1.0 / _curFrameRate, HandleRedrawTimer);

			CreateToolbar ();
			ListenForScreenChanges ();
		}

		/// <summary>
		/// Shows the circuit running: joins its analysis and errors to the screen and starts its updater.
		/// </summary>
		public void Start ()
		{
			if (_joined != Circuit) {
				_joined = Circuit;
				_addView.Circuit = Circuit;
				_addView.DropPoint = () => new PointF ((Bounds.X + Bounds.Width / 2) / ZoomScale, (Bounds.Y + Bounds.Height / 2) / ZoomScale);
				// The circuit reports from its updater thread; the views change on the main thread.
				Circuit.Analyzed += (sender, e) => BeginInvokeOnMainThread (() => HandleCircuitAnalyzed (sender, e));
				Circuit.Error += (sender, e) => BeginInvokeOnMainThread (() => HandleCircuitError (sender, e));
				Circuit.ElementEditRequested += elm => BeginInvokeOnMainThread (() => ShowElementEditor (elm));
				Circuit.Repainted += SetNeedsDisplay;
				SetupExternalScreens ();
			}
			if (_updater == null)
				_updater = new CircuitUpdater (Circuit);
			_stopSwitchSwitch.On = false;
			Circuit.setStopped (false);
			_updater.Run ();
			LayoutSubviews ();
			RequestRepaint ();
			UpdateUI ();
		}

		/// <summary>
		/// Ends the circuit's updater thread, as when the app ends.
		/// </summary>
		public void EndUpdates ()
		{
			if (_updater != null) {
				_updater.Stop ();
				_updater = null;
			}
		}

		void HandleRedrawTimer ()
		{
			if (Circuit == null)
				return;
			if (_updater != null)
				RedrawCircuit ();
			foreach (var pad in _pads.ToList ())
				if (pad.Frame.Height != pad.PreferredHeight)
					OnPadSizeChanged (pad);
			if (_redrawNeeded || RedrawContinuously) {
				_redrawNeeded = false;
				_canvas.RequestRepaint ();
				foreach (var sv in _scopeViews)
					sv.SetNeedsDisplay ();
				if (_externalCanvas != null)
					_externalCanvas.RequestRepaint ();
			}
		}

		void HandleTap (UITapGestureRecognizer r)
		{
			if (Circuit == null || _inter != InteractionMode.None)
				return;
			var p = CanvasLocation (r);
			_editMode.Tap (p.X, p.Y);
		}

		bool OnCanvas (UIGestureRecognizer recognizer, UITouch touch)
		{
			return touch.View == this || touch.View == _canvas;
		}

		/// <summary>
		/// Where the recognizer's touches are, in canvas units.
		/// </summary>
		PointF CanvasLocation (UIGestureRecognizer r)
		{
			var p = r.LocationInView (_canvas);
			var s = _canvas.ViewScale;
			return new PointF (p.X / s, p.Y / s);
		}

		[Export ("Handle_AddButton")]
		void Handle_AddButton ()
		{
			if (_addViewHidden)
				HandleAddElements (this, EventArgs.Empty);
			else
				HideAddView (true);
		}

		[Export ("Handle_wiring")]
		void Handle_wiring ()
		{
			HandleWiring (this, EventArgs.Empty);
		}

		[Export ("Handle_showScope:")]
		void Handle_showScope (NSObject sender)
		{
			HandleShowScope (sender, EventArgs.Empty);
		}

		[Export ("Handle_showMeter:")]
		void Handle_showMeter (NSObject sender)
		{
			_multimeter.Element = Circuit.getMouseElm ();
			HandleShowMeter (sender, EventArgs.Empty);
		}

		void Scrolled (PointF contentOffset)
		{
			SetTooltipFrames ();
		}

		void Zoomed (float zoomScale)
		{
			SetTooltipFrames ();
			SetNeedsDisplay ();
		}

		/// <summary>
		/// The tooltips are drawn by the circuit at view positions, so they follow a scroll or zoom by a redraw.
		/// </summary>
		void SetTooltipFrames ()
		{
			RequestRepaint ();
		}

		void ClearToolTips ()
		{
			foreach (var m in _visibleMessageViews.ToList ())
				HideMessageView (m, false);
			RequestRepaint ();
		}

		void EndTooltips ()
		{
			HideMessageView (_addViewHelpMessage);
		}

		/// <summary>
		/// Lets go of the element the edit menu was opened on.
		/// </summary>
		void DropMenuElm ()
		{
			Circuit.menuElm = null;
		}

		void MarkChanged ()
		{
			Circuit.MarkChanged ();
			UpdateUI ();
		}

		void RemoveSelectedElm ()
		{
			var elm = Circuit.mouseElm;
			if (elm == null)
				return;
			Circuit.mouseElm = null;
			Circuit.selectedElements.Remove (elm);
			Circuit.Edit (() => {
				Circuit.elmList.Remove (elm);
				elm.delete ();
			});
			MarkChanged ();
		}

		void ClearElmSelection ()
		{
			Circuit.selectedElements.Clear ();
			Circuit.mouseElm = null;
			_lastSelectedElement = null;
			SetNeedsDisplay ();
		}

		/// <summary>
		/// Marks the toolbar items of the modes and pads that are on.
		/// </summary>
		void SetToolbarColor ()
		{
			_addButton.Selected = !_addViewHidden;
			_wireButton.Selected = _inter == InteractionMode.Wire;
			_scopeButton.Selected = ActiveScopeView != null;
			_meterButton.Selected = !_multimeterPad.Hidden;
		}

		void RemovePad (Pad pad)
		{
			if (pad == null)
				return;
			_pads.Remove (pad);
			pad.RemoveFromSuperview ();
			LayoutPads ();
		}

		public void RequestRepaint ()
		{
			_redrawNeeded = true;
			_canvas.RequestRepaint ();
		}

		void HideMultimeter ()
		{
			shouldShowMeter = false;
			_multimeterPad.Hidden = true;
			_multimeter.Stop ();
			LayoutPads ();
			SetToolbarColor ();
		}

		void SetContentSizeAndBackgroundFrame ()
		{
			var s = Circuit.CanvasSizeInPixels;
			ContentSize = new SizeF (s.Width * ZoomScale, s.Height * ZoomScale);
		}

		/// <summary>
		/// Whether the system can drive more than one screen.
		/// </summary>
		bool HasScreensCheck ()
		{
			return UIScreen.Screens != null;
		}

		/// <summary>
		/// The mirror on an external screen: a second canvas of the circuit filling its window.
		/// </summary>
		void AddExternalCanvas (UIScreen screen)
		{
			_externalCanvas = new CircuitViewCanvas { Circuit = Circuit, Frame = _externalWindow.Bounds };
			_externalWindow.AddSubview (_externalCanvas);
			_externalCanvas.RequestRepaint ();
		}

		void RemoveExternalCanvas ()
		{
			if (_externalCanvas != null) {
				_externalCanvas.RemoveFromSuperview ();
				_externalCanvas = null;
			}
		}
	}

	public enum UserInterfaceIdiom
	{
		Phone,
		Pad,
	}

	public abstract partial class CircuitCanvas
	{
		protected CircuitCanvas ()
			: this (RectangleF.Empty, null)
		{
		}

		void MakeGraphics (CGContext context)
		{
			_curGraphics = context == null ? null : new CGGraphics { Context = context };
		}

		void Repaint ()
		{
			SetNeedsDisplay ();
		}
	}

	public partial class CircuitViewCanvas
	{
		public void AddScopeView (ScopeView sv)
		{
			var p = sv.Scope.Position;
			sv.Frame = new RectangleF (p.X * ViewScale, p.Y * ViewScale, sv.Frame.Width, sv.Frame.Height);
			if (sv.Superview != this)
				AddSubview (sv);
		}

		/// <summary>
		/// Scrolls and zooms the view holding the canvas so the box fills it.
		/// </summary>
		public void zoom_to_box (CratesAndBoxes box, bool animated)
		{
			var sv = Superview as UIScrollView;
			if (sv == null || box.Width <= 0 || box.Height <= 0)
				return;
			sv.ZoomToRect (new RectangleF (box.Left, box.Top, box.Width, box.Height), animated);
		}

		public float ViewToCanvasX (float x)
		{
			return x / ViewScale;
		}

		public float ViewToCanvasY (float y)
		{
			return y / ViewScale;
		}
	}
}
