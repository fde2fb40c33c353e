/*
 * Shows a zoomable circuit simulation on iOS: a scroll view hosts a drawing canvas, stacks pads
 * for scopes, a multimeter, an element editor and tools down the right edge, and builds toolbar
 * items that switch wiring mode, start or stop the simulation and undo. Initialize binds a CirSim
 * to canvas, multimeter and edit mode and subscribes to its events; handlers then mark redraws,
 * rebuild scope views and relayout pads. SetNeedsDisplay only raises a flag. Canvas classes wrap a
 * Core Graphics context for the circuit's drawing, also mirrored externally, and the App delegate
 * part handles modal presentation, threading, accelerometer and memory warnings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using MonoTouch.Foundation;
using MonoTouch.UIKit;

using CirSim=Circuit.CirSim;
using MonoTouch.CoreAnimation;
using MonoTouch.CoreGraphics;
using MonoTouch.ObjCRuntime;
using MonoTouch;
using CrossGraphics;
using CirSimForm = Circuit.CirSim;
using System.Linq;
using Praeclarum.UI;
using Circuit.Diagnostics;
using MonoTouch.MessageUI;
using Circuit.Elements;

namespace Circuit.Touch {

	public partial class CircuitView : UIScrollView, IDock, ICircuitView, Praeclarum.UI.IView
	{
        /// <summary>
        /// Evaluated once per process; it selects the iOS 7 and later paths for zoom limits,
        /// message animation, external screens and editor pad titles.
        /// </summary>
        static readonly bool ios7 = IOSVersion >= 7;

        CircuitViewCanvas _canvas;
        UIView _container;
        MultimeterContent _multimeter;
        /// <summary>
        /// Hidden after each analysis whenever the circuit has a stop message or the meter has not
        /// been requested through shouldShowMeter.
        /// </summary>
        Pad _multimeterPad;
        ElementEditor _elementEditor;
        NoElementEditor _noElementEditor;
        UINavigationController _noElementEditorNav;
        CircuitUpdater _updater;
        AddElementView _addView;
        /// <summary>
        /// Current toolbar interaction mode; SetInteractionMode accepts only None and Wire, and
        /// SetEditingMode copies it into the edit mode.
        /// </summary>
        InteractionMode _inter;
        NSTimer _successTimer;

        const int PopoverFps = 5;
        const int NormalFps = 10;

        EditGestureRecognizer _editRecognizer;

        public MultimeterContent Multimeter {
            get { return _multimeter; }
        }

        /// <summary>
        /// Set by Initialize; a new file skips the one-time zoom-to-fit that RedrawCircuit performs
        /// for opened files.
        /// </summary>
        bool _newFile;
        bool _gesturesSupported;

        /// <summary>
        /// Native handle of the mirrored screen, or IntPtr.Zero when none; AddExternalScreen claims
        /// a screen only while this is zero, and disconnect notifications are matched against it.
        /// </summary>
        IntPtr _externalScreenHandle;
        UIWindow _externalWindow;
        ExternalView _externalView;
        /// <summary>
        /// Caches HasScreensCheck so the check runs only on the first read of HasScreens.
        /// </summary>
        bool? _hasScreens;

        const float MarginTop = 32f;

        /// <summary>
        /// Must run before the view is used: it hands the circuit to the edit mode, canvas and
        /// multimeter, subscribes to circuit events, sets zoom limits, then places scopes, meter
        /// and auxiliary elements at fixed screen positions and deletes junctions with no
        /// transistor terminals.
        /// </summary>
        public void Initialize (CirSim circuit, bool newFile)
        {
            Circuit = circuit;
            _editMode.Circuit = circuit;
            _newFile = newFile;
            // An opened file gets a zoom-to-fit on the first RedrawCircuit; a new file keeps the
            // current zoom.
            _firstAnalysis = !newFile;
            _canvas.Circuit = circuit;
            _multimeter.Circuit = circuit;
            circuit.ScopeListChanged += HandleScopeListChanged;
            circuit.circuitThemeChanged += Handle_circuitThemeChanged;
            // The canvas-size handler is queued onto the main thread, where the content size,
            // layout and redraw flags it touches belong.
            circuit.circuitCanvasSizeChanged += () => BeginInvokeOnMainThread (Handle_circuitCanvasSizeChanged);

            // The zoom limits are derived from circuit.canvasSizeInInches, so this has to follow
            // the Circuit assignment above.
            SetZoomScales ();

            // Autolayout the view
            var p = new Point (20, 40);
            // Scopes stack down from (20, 40); each advances Y by (MinHeight + 10) times its
            // Height, truncated to int, so with a MinHeight of 100 a scope of Height 2 pushes the
            // next one 220 points lower.
            foreach (var s in circuit.Scopes) {
                s.Position = p;
                p.Y += (int)((ScopeView.MinHeight + 10) * s.Height);
            }
            // The meter, if the circuit has one, sits 240 points in from the right edge of the
            // frame at Y 250.
            p = new Point ((int)Frame.Width - 240, 250);
            if (circuit.mout != null) {
                circuit.mout.Position = p;
            }
            p = new Point (0, (int)this.Frame.Height - 200);
            // Every auxiliary element gets the same point, 200 points above the frame's bottom at
            // the left edge.
            foreach (var a in circuit.GetAuxElements ()) {
                a.Position = p;
            }
            // SetScopeAutoElements walks _scopeViews rather than Circuit.Scopes, so only scopes
            // that already have views are filled here.
            SetScopeAutoElements ();

            // Remove untracked elements
            foreach (var ji in circuit.GetJunctions()) {
                // A junction with both TransC and TransE zero is deleted by making it the mouse
                // reference and reusing the selected-element removal path.
                if (ji.TransC == 0 && ji.TransE == 0) {
                    Circuit.mouseElmRef = ji;
                    RemoveSelectedElm ();
                }
            }
        }

        /// <summary>
        /// Keeps the views in step with the circuit's scope list: channels are reassigned, views
        /// added or removed to match, then a redraw is flagged. Events that arrive before
        /// Initialize sets Circuit are ignored.
        /// </summary>
        void HandleScopeListChanged (object sender, EventArgs e)
        {
            if (Circuit != null) {
                SetScopeAutoElements ();
                EnsureViewsForScopes ();
                SetNeedsDisplay ();
            }
        }

        void Handle_circuitThemeChanged ()
        {
            SetNeedsDisplay ();
        }

        /// <summary>
        /// Minimum zoom is fixed at 0.001; the maximum is 30 on iOS 7 and later, 10 before, divided
        /// by the canvas width in inches, so a 10-inch canvas allows 3x on iOS 7 and 1x earlier.
        /// </summary>
        void SetZoomScales ()
        {
            const float minZoom = 0.001f;
            float maxZoom = (ios7 ? 30 : 10) / Circuit.canvasSizeInInches.Width;

            // Kinda hackish to fix the 0.01 bug
            if (!ios7) {
                // Before iOS 7 the frame is saved and restored around the zoom changes, and a
                // current zoom below 0.01 is raised to exactly 0.01.
                var f = Frame;
                if (Math.Abs (ZoomScale - 0.01f) < 0.001 && Math.Abs (MinimumZoomScale - 0.01f) < 0.002) {
                    MinimumZoomScale = minZoom;
                }
                MinimumZoomScale = minZoom;
                MaximumZoomScale = maxZoom;
                if (ZoomScale < 0.01) {
                    ZoomScale = 0.01f;
                }
                Frame = f;
            }
            else {
                MinimumZoomScale = minZoom;
                MaximumZoomScale = maxZoom;
            }

            // Both limits are assigned once more after either branch, so they hold on every path.
            MinimumZoomScale = minZoom;
            MaximumZoomScale = maxZoom;
        }

        /// <summary>
        /// On iOS 7 and later any current external window is removed first, for every screen passed
        /// in including the main one, and the screen is switched to the last of its available
        /// modes. A new window is built only when no external screen is recorded and the screen is
        /// not the main one; it ignores touches and shows either a black background with an
        /// external canvas (iOS 7+) or an ExternalView that redraws this canvas (earlier).
        /// </summary>
        void AddExternalScreen (UIScreen screen)
        {
            var handle = screen.Handle;

            if (ios7) {
                RemoveExternalScreen ();
                var mode = screen.AvailableModes.Last ();
                screen.CurrentMode = mode;
            }

            if (_externalScreenHandle == IntPtr.Zero && screen != UIScreen.MainScreen) {
                _externalScreenHandle = handle;

                var sz = screen.Bounds.Size;

                _externalWindow = new UIWindow (new RectangleF (0, 0, sz.Width, sz.Height));
                _externalWindow.UserInteractionEnabled = false;
                _externalWindow.Hidden = false;

                if (ios7) {
                    _externalWindow.BackgroundColor = UIColor.Black;
                } else {
                    _externalView = new ExternalView (this);

                    _externalWindow.AddSubview (_externalView);
                }

                // Assigning Screen moves the window onto the external display; on iOS 7 the
                // external canvas is attached only once the window is on that screen.
                _externalWindow.Screen = screen;

                if (ios7) {
                    AddExternalCanvas (screen);
                }
            }
        }

        /// <summary>
        /// Hides and drops the window and its external canvas when one exists; the handle is reset
        /// in every case, so a later AddExternalScreen can claim a screen again.
        /// </summary>
        void RemoveExternalScreen ()
        {
            if (_externalWindow != null) {
                if (_externalView != null) {
                    _externalView.RemoveFromSuperview ();
                    _externalView = null;
                }

                _externalWindow.Hidden = true;
                _externalWindow = null;

                RemoveExternalCanvas ();
            }
            _externalScreenHandle = IntPtr.Zero;
        }

        bool HasScreens {
            get {
                if (_hasScreens == null) {
                    _hasScreens = HasScreensCheck ();
                }
                return _hasScreens.Value;
            }
        }

        /// <summary>
        /// External screens are mirrored only when Globals.IsPublic is false, the device reports
        /// screen support and the UseExternalScreens setting is on.
        /// </summary>
        bool ShouldSetupExternalScreens {
            get {
                if (Globals.IsPublic)
                    return false;
                if (!HasScreens)
                    return false;
                return UseExternalScreens;
            }
        }

        void SetupExternalScreens ()
        {
            if (ShouldSetupExternalScreens) {
                // Every screen is offered; before iOS 7 the first external one wins, while on iOS
                // 7 and later each call first removes the current window, so the outcome depends
                // on the order of UIScreen.Screens.
                foreach (var s in UIScreen.Screens) {
                    AddExternalScreen (s);
                }
            }
        }

        NSObject _screenConnectObserver, _screenDisconnectObserver;

        /// <summary>
        /// The returned observer tokens are stored so OnClosed can unregister them; a second call
        /// would replace the stored tokens.
        /// </summary>
        void ListenForScreenChanges ()
        {
            _screenConnectObserver = NSNotificationCenter.DefaultCenter.AddObserver (UIScreen.DidConnectNotification, ScreenDidConnect);
            _screenDisconnectObserver = NSNotificationCenter.DefaultCenter.AddObserver (UIScreen.DidDisconnectNotification, ScreenDidDisconnect);
        }

        /// <summary>
        /// Keeps the device awake while redrawing continuously, or while analysis runs with
        /// LockScreenWhenAnalyzing on; in that second case editing mode is reapplied, which can
        /// queue a return to InteractionMode.None.
        /// </summary>
        void SetIdleTimer ()
        {
            bool idle = true;
            if (RedrawContinuously)
                idle = false;
            if (Settings.LockScreenWhenAnalyzing && Circuit.analyzing) {
                idle = false;
                SetEditingMode ();
            }
            UIApplication.SharedApplication.IdleTimerDisabled = !idle;
        }

        /// <summary>
        /// Only non-main screens are mirrored, and a repaint follows so the new display shows the
        /// current circuit.
        /// </summary>
        void ScreenDidConnect (NSNotification n)
        {
            var screen = (UIScreen)n.Object;
            if (screen != UIScreen.MainScreen) {
                AddExternalScreen (screen);
                RequestRepaint ();
            }
        }

        void ScreenDidDisconnect (NSNotification n)
        {
            var screen = (UIScreen)n.Object;
            if (screen != UIScreen.MainScreen) {
                // Only the screen currently mirrored is torn down; other disconnects are ignored.
                if (_externalScreenHandle == screen.Handle) {
                    RemoveExternalScreen ();
                    RequestRepaint ();
                }
            }
        }

        public void ViewRectChanged ()
        {
            SetTooltipFrames ();
        }

        void SetContentSize ()
        {
            SetContentSizeAndBackgroundFrame ();
        }

        /// <summary>
        /// Runs on the main thread via the callback set in Initialize; the scroll content size and
        /// background frame follow the new canvas size before layout and redraw are flagged.
        /// </summary>
        void Handle_circuitCanvasSizeChanged ()
        {
            SetContentSize ();
            SetNeedsLayout ();
            SetNeedsDisplay ();
        }

        /// <summary>
        /// Replaces UIKit invalidation without calling the base: it only sets _redrawNeeded, so
        /// drawing in this class waits until that flag is consumed.
        /// </summary>
        public override void SetNeedsDisplay ()
        {
            _redrawNeeded = true;
        }

        /// <summary>
        /// Refreshes the multimeter, flags a redraw, lifts a zero or negative zoom to 0.001 (the
        /// minimum from SetZoomScales) and updates the idle timer.
        /// </summary>
        public void RedrawInter ()
        {
            _multimeter.RunInter ();

            _redrawNeeded = true;

            if (ZoomScale <= 0) {
                ZoomScale = 0.001f;
            }

            SetIdleTimer ();
        }

        bool _firstAnalysis;

        /// <summary>
        /// After RedrawInter, the first call for an opened file zooms to fit once; _firstAnalysis
        /// then stays false for the life of the view.
        /// </summary>
        public void RedrawCircuit ()
        {
            RedrawInter ();
            if (_firstAnalysis && !_newFile) {
                _firstAnalysis = false;
                ZoomToCircuit (false);
            }

            SetIdleTimer ();
        }

        /// <summary>
        /// Detaches every scope from its element, makes the failing element the mouse element when
        /// one is given, and shows the message prefixed with "Error: " unless it already starts
        /// with that, ignoring case; tapping the message hides it.
        /// </summary>
        void ShowStopError (CircuitElm elm, string msg)
        {
            foreach (var scope in Circuit.Scopes) {
                scope.setElm (null);
            }

            if (elm != null) {
                Circuit.mouseElm = elm;
            }

            if (!msg.StartsWith("Error:", System.StringComparison.InvariantCultureIgnoreCase))
                msg = "Error: " + msg;
            var m = new MessageView (ToolbarFrame) {
                TextLabel = {
                    Text = msg,
                }
            };
            m.Done += () => HideMessageView (m);
            ShowMessageView (m);
        }

        void HandleCircuitAnalyzed (object sender, EventArgs e)
        {
            // The meter pad stays hidden while a stop message exists or until the meter has been
            // requested.
            _multimeterPad.Hidden = Circuit.stopMessage != null || !shouldShowMeter;
            Circuit.repaint ();
            SetScopeAutoElements ();
            // Fire runs the removal timer's action now instead of waiting for its next tick.
            _removalTimer.Fire ();
            SetNeedsLayout ();
            UpdateUI ();
        }

        void ZoomToCircuit (bool animated)
        {
            // Phones fit the circuit for landscape; other idioms use the default orientation.
            CratesAndBoxes circuitBounds = AutoZoomer.get_best_bounds (Circuit, UserInterfaceIdiom == UserInterfaceIdiom.Phone ? AutoZoomer.Orientation.Landscape : AutoZoomer.Orientation.Default);
            _canvas.zoom_to_box (circuitBounds, animated);
        }

        void HandleCircuitError (object sender, ErrorEventArgs e)
        {
            ShowStopError (null, e.Message);
        }

        /// <summary>
        /// Set only by Initialize; several methods test it for null so events arriving earlier are
        /// ignored.
        /// </summary>
        public Circuit.CirSim Circuit { get; private set;}

        public App App {
            get { return App.Inst; }
        }

        UserInterfaceIdiom _userInterfaceIdiom;
        public UserInterfaceIdiom UserInterfaceIdiom {
            get {
                return _userInterfaceIdiom;
            }
        }

        /// <summary>
        /// Each scope re-pans when the view appears.
        /// </summary>
        public void OnShow (bool animated)
        {
            foreach (var scope in Circuit.Scopes) {
                scope.PanTo ();
            }
        }

        /// <summary>
        /// Subscriptions are accepted and discarded; subscribers are never stored or called.
        /// </summary>
        public event EventHandler ToolbarItemsChanged {
            add {
            }
            remove {
            }
        }

        private UIBarButtonItem _undoButton;
        private UIBarButtonItem _toolsButton;

        private UIBarButtonItem _infoButtonItem;
        private SelectableButtonItem _addButton;
        private SelectableButtonItem _wireButton;
        private SelectableButtonItem _scopeButton;
        private SelectableButtonItem _meterButton;
        private UIBarButtonItem _stopSwitch;
        private UISwitch _stopSwitchSwitch;

        public UIBarButtonItem[] RightItems;

        /// <summary>
        /// The Add, Wire, Scope and Meter items dispatch through Objective-C selector strings on
        /// this view, so renaming their handler methods also means updating those strings.
        /// </summary>
        void CreateToolbar ()
        {
            var systemTint = Theme.Current.ToolbarSelectedButtonTint;

            // The info button opens the element editor on the mouse element; the add button groups
            // the selected elements' parents into the mouse element's parent.
            var eev = new ElementEditorView (
                          UIButton.FromType (UIButtonType.InfoLight),
                          UIButton.FromType (UIButtonType.ContactAdd));

            eev.GoButton.TouchUpInside += (sender, e) => {
                ShowElementEditor (Circuit.mouseElm);
            };

            eev.AddButton.TouchUpInside += (sender, e) => {
                // Nulls are dropped first so the Parent lookups below never see a null element.
                Circuit.selectedElements = Circuit.selectedElements.Where (m => m != null).ToList ();
                var selectedParents = Circuit.selectedElements.Select (m => m.Parent).Distinct ().ToList ();
                // With no mouse element there is no destination, and the check below groups nothing.
                var destination = Circuit.mouseElm == null ? null : Circuit.mouseElm.Parent;

                //
                // Don't add the container to itself or a previous parent of the element
                //
                if (!Circuit.selectedElements.Exists (m => selectedParents.Contains (m as EditingMode.ElementsContainer)) && (Circuit.mouseElm != null && !selectedParents.Contains (Circuit.mouseElm.Parent))) {
                    // Grouping is queued on the circuit, and only when no selected element is
                    // itself one of the selected parents and the mouse element's parent is not
                    // among them; selecting two elements inside container A with the mouse on an
                    // element in container B queues B.Group(A).
                    Circuit.Queue (() => {
                        foreach (var s in selectedParents) {
                            destination.Group (s);
                        }
                    });
                }
                
                // Selection is cleared and toolbar state refreshed whether or not grouping
                // happened.
                ClearElmSelection ();
                UpdateUI ();
            };

            _toolsButton = new UIBarButtonItem (UIImage.FromFile ("wrench.png"), UIBarButtonItemStyle.Plain, ((sender, e) => {
                HandleToolsMenu (sender, e);
            }));
            _infoButtonItem = new UIBarButtonItem (eev);

            _addButton = new SelectableButtonItem () { Title = "Add", Target = this, Action = new MonoTouch.ObjCRuntime.Selector ("Handle_AddButton"), TintColor = systemTint };
            _wireButton = new SelectableButtonItem () { Title = "Wire", Target = this, Action = new MonoTouch.ObjCRuntime.Selector ("Handle_wiring"), TintColor = systemTint };
            _scopeButton = new SelectableButtonItem () { Title = "Scope", Target = this, Action = new MonoTouch.ObjCRuntime.Selector ("Handle_showScope:"), TintColor = systemTint };
            _meterButton = new SelectableButtonItem () { Title = "Meter", Target = this, Action = new MonoTouch.ObjCRuntime.Selector ("Handle_showMeter:"), TintColor = systemTint };
            _stopSwitchSwitch = new UISwitch () {
                On = false,
            };
            // Flipping the switch on stops the circuit, off starts it, as the Stop item does.
            _stopSwitchSwitch.ValueChanged += (sender, e) => {
                if (_stopSwitchSwitch.On) {
                    Stop ();
                }
                else {
                    Start ();
                }
            };
            // The Stop item acts opposite to the switch's current state: with the switch on
            // (stopped) it starts, otherwise it stops.
            _stopSwitch = new UIBarButtonItem ("Stop", UIBarButtonItemStyle.Plain, (sender, e) => {
                if (_stopSwitchSwitch.On) {
                    Start ();
                }
                else {
                    Stop ();
                }
            }) { Title = "Stop", AccessibilityLabel = "Stop" };

            // Order on the right: stop label, stop switch, info and add buttons, spacer, tools,
            // spacer.
            RightItems = new [] {
                _stopSwitch,
                new UIBarButtonItem (_stopSwitchSwitch),
                _infoButtonItem,
                new UIBarButtonItem (UIBarButtonSystemItem.FixedSpace) { Width = 20 },
                _toolsButton,
                new UIBarButtonItem (UIBarButtonSystemItem.FixedSpace) { Width = 20 },
            };

            _undoButton = new UIBarButtonItem (UIImage.FromFile ("tb_undo.png"), UIBarButtonItemStyle.Plain, ((sender, e) => {
                Handle_undoButtonClicked (sender, e);
            }));

            ToolbarItems = new [] {
                new UIBarButtonItem ("Done", UIBarButtonItemStyle.Plain, (sender, e) => {
                    SetInteractionMode (InteractionMode.None);
                    ClearElmSelection ();
                    HideAddView (true);
                }) { AccessibilityLabel = "Done" },
                new UIBarButtonItem (UIBarButtonSystemItem.FixedSpace) { Width = 10 },
                _addButton,
                _wireButton,
                _scopeButton,
                _meterButton,
                new UIBarButtonItem (UIBarButtonSystemItem.FixedSpace) { Width = 20 },
                _undoButton,
                new UIBarButtonItem (UIBarButtonSystemItem.FixedSpace) { Width = 20 },

            };
        }

        public UIBarButtonItem[] ToolbarItems;

        const int ToolsButtonIndex = 8;

        /// <summary>
        /// Message views stacked up from the bottom of the frame; index 0 sits lowest and each next
        /// one 32 points higher.
        /// </summary>
        List<MessageView> _visibleMessageViews;

        /// <summary>
        /// A view already in a superview is ignored. Otherwise it is added and every listed message
        /// restacked at Y = Frame.Height - (i + 1) * 32, so in a 768-point frame the first sits at
        /// 736 and the second at 704. On iOS 7 and later the fade-in always takes 0.2 s regardless
        /// of the animated flag.
        /// </summary>
        void ShowMessageView (MessageView m, bool animated = true)
        {
            if (m.IsVisible) {
                return;
            }
            if (_visibleMessageViews.Count == 0) {
                m.RemoveFromSuperview ();
            }
            var w = Frame.Width;
            // Starting frame is a full-width 32-point strip at Y 220; the stacking pass inside the
            // animation moves it.
            m.Frame = new RectangleF (0, 220, w, 32);
            if (ios7) {
                m.Alpha = 0;
                UIView.Animate (0.2, () => {
                    m.Alpha = 1;
                    AddSubview (m);
                    _visibleMessageViews.Add (m);
                    for (var i = 0; i < _visibleMessageViews.Count; i++) {
                        var v = _visibleMessageViews [i];
                        var fr = v.Frame;
                        fr.Y = Frame.Height - (i + 1) * 32;
                        v.Frame = fr;
                    }
                });
            }
            else {
                UIView.Animate (animated ? 0.2 : 0, () => {
                    m.Alpha = 1;
                    AddSubview (m);
                    _visibleMessageViews.Add (m);
                    for (var i = 0; i < _visibleMessageViews.Count; i++) {
                        var v = _visibleMessageViews [i];
                        var fr = v.Frame;
                        fr.Y = Frame.Height - (i + 1) * 32;
                        v.Frame = fr;
                    }
                });
            }
        }

        NSTimer _hideAddTimer;

        /// <summary>
        /// A view not in a superview is ignored. Otherwise it fades out, and in the completion it
        /// is removed and the remaining messages restacked with the same 32-point rule; before iOS
        /// 7 the fade always lasts 0.2 s and the finished flag is not checked.
        /// </summary>
        void HideMessageView (MessageView m, bool animated = true)
        {
            if (!m.IsVisible) {
                return;
            }
            if (ios7) {
                UIView.Animate (animated ? 0.2 : 0, () => m.Alpha = 0, () => {
                    m.RemoveFromSuperview ();
                    _visibleMessageViews.Remove (m);
                    for (var i = 0; i < _visibleMessageViews.Count; i++) {
                        var v = _visibleMessageViews [i];
                        var fr = v.Frame;
                        fr.Y = Frame.Height - (i + 1) * 32; v.Frame = fr;
                    }
                });
            }
            else {
                UIView.AnimateNotify (0.2, () => m.Alpha = 0, (finished) => { m.RemoveFromSuperview (); _visibleMessageViews.Remove (m); for (var i = 0; i < _visibleMessageViews.Count; i++) {
                    var v = _visibleMessageViews [i];
                    var fr = v.Frame;
                    fr.Y = Frame.Height - (i + 1) * 32; v.Frame = fr;
                } });
            }
        }

        Pad _scopePad;
        List<ScopeView> _scopeViews;
        PhoneScopeViewController _scopeVC;
        UINavigationController _scopeNC;
        /// <summary>
        /// Becomes true once the meter is requested or a transient scope appears, and stays true;
        /// each analysis reads it for the meter pad's visibility.
        /// </summary>
        bool shouldShowMeter = false;

        /// <summary>
        /// The last scope view that is not hidden, or null when all are hidden or none exist.
        /// </summary>
        ScopeView ActiveScopeView {
            get {
                return _scopeViews.LastOrDefault (x => !x.Hidden);
            }
        }

        void AddPadForScope (ScopeView scope)
        {
            // Keeps a pad from being added to _pads and the view twice.
            if (Pads.Contains (scope.Pad))
                return;

            AddPad (scope.Pad);
        }

        /// <summary>
        /// Reconciles _scopeViews with Circuit.Scopes: views and pads of scopes gone from the
        /// circuit are removed, then each scope without a view gets one, attached to the canvas,
        /// with its pad added.
        /// </summary>
        void EnsureViewsForScopes ()
        {
            if (Circuit == null)
                return;

            //
            // Remove any scope views
            //
            foreach (var sv in _scopeViews.ToList ()) {
                if (!Circuit.Scopes.Contains (sv.Scope)) {
                    sv.Pad.RemoveFromSuperview ();
                    sv.RemoveFromSuperview ();
                    _scopeViews.Remove (sv);
                }
            }
            //
            // Add any new ones
            //
            var alreadyScopes = _scopeViews.Select (s => s.Scope).ToList ();
            var newScopes = Circuit.Scopes.Where (scope => !alreadyScopes.Contains (scope)).ToList ();
            foreach (var scope in newScopes) {
                var sv = new ScopeView (_canvas.Frame, scope);
                sv.Pad.HandleClicked += (object sender, EventArgs e) => {
                    // Tapping a pad gives it the done button; when a different view is active,
                    // that view's button is cleared first, so the previously active pad loses it.
                    if (ActiveScopeView != null && ActiveScopeView != sv) {
                        ActiveScopeView.Pad.DoneButtonVisible = false;
                        sv.Pad.DoneButtonVisible = false;
                    }
                    sv.Pad.DoneButtonVisible = true;
                    //
                    // Slight hack here so that the layout is correct because
                    // it checks whether the done button is showing.
                    //
                    LayoutPads ();
                    SetNeedsDisplay ();
                };
                // Transient scopes start hidden with a done button and mark the meter as
                // requested.
                if (scope.IsTransient) {
                    sv.Pad.DoneButtonVisible = true;
                    sv.Hidden = true;
                    shouldShowMeter = true;
                }
                _scopeViews.Add (sv);
                _canvas.AddScopeView (sv);
                AddPadForScope (sv);
                // A vertical scale change resizes the scope, then redraws both the scope view and
                // the canvas.
                sv.VerticalScaleChanged += (sender, e) => {
                    sv.Scope.OnSizeChanged ();
                    sv.SetNeedsDisplay ();
                    _canvas.SetNeedsDisplay ();
                };
            }
        }

        /// <summary>
        /// For each auto-assigning scope, two channels are set and every non-wire element whose
        /// scope text for a channel is non-empty is passed to setElm for that channel, in
        /// element-list order. Any scope marked available then follows the current mouse element,
        /// or is cleared when there is none.
        /// </summary>
        void SetScopeAutoElements ()
        {
            // Auto-assigning scopes use two channels, indices 0 and 1.
            int count = 2;
            foreach (var scope in _scopeViews) {
                if (scope.Scope.IsAutoAssigning) {
                    scope.Scope.SetMaxIndex (count);
                    foreach (CircuitElm elm in Circuit.elmList) {
                        if (elm.IsWire)
                            continue;
                        for (var i = 0; i != count; ++i) {
                            if (elm.GetScopeText (i) != "")
                                scope.Scope.setElm (elm, i);
                        }
                    }
                }

                if (scope.Scope.Available) {
                    var elm = Circuit.getMouseElm ();
                    if (elm != null) {
                        scope.Scope.setElm (elm);
                    }
                    else {
                        scope.Scope.setElm(null);
                    }
                }
			}
		}

		/// <summary>
		/// With no scope views yet, a new Scope is added to the circuit; the reveal below acts only
		/// on views already in _scopeViews, showing the last hidden one with its done button and
		/// re-adding it to the canvas.
		/// </summary>
		void HandleShowScope (object sender, EventArgs e)
		{
			if (_scopeViews.Count == 0) {
				Circuit.Scopes.Add (new Scope ());
			}
			var sv = _scopeViews.LastOrDefault (x => x.Hidden);
			if (sv != null) {
				sv.Hidden = false;
				sv.Pad.DoneButtonVisible = true;
				_canvas.AddScopeView (sv);
			}
			SetScopeAutoElements ();
			LayoutPads ();
			SetNeedsDisplay ();
		}

		void HandleShowMeter (object sender, EventArgs e)
		{
			// The meter pad is shown with a done button and recorded as requested, so later
			// analyses keep it visible unless there is a stop message.
			_multimeterPad.DoneButtonVisible = true;
			shouldShowMeter = true;
			// One redraw timer runs while the pad shows.
			_multimeter.Stop ();
			_multimeter.Start ();
			_multimeterPad.Hidden = false;
			LayoutPads ();
			SetNeedsDisplay ();
		}

		/// <summary>
		/// Picks a scope for channel index of elm, creating a new scope and its view only as a last
		/// resort. A scope already showing that element and channel has its graph reset before
		/// setElm is called again with them.
		/// </summary>
		void Handle_multimeterToggleScopeValue (CircuitElm elm, int index)
		{
			//
			// Add a scope
			//
			Scope scope = Circuit.Scopes.FirstOrDefault (s => s.isSelected (elm, index));
			// Else the first scope marked available is reused; a new one is made only when none
			// is free.
			foreach (var s in Circuit.Scopes) {
				if (scope == null && s.Available) {
					scope = s;
					break;
				}
			}

			if (scope == null) {
				scope = new Scope ();
				Circuit.Scopes.Add (scope);
				EnsureViewsForScopes ();
			}

			//
			// Toggle the element's membership
			//
			if (scope.isSelected (elm, index)) {
				scope.resetGraph ();
			}
			scope.setElm (elm, index);
			SetNeedsDisplay ();
		}

		public IEnumerable<Pad> Pads {
			get { return _pads; }
		}

		/// <summary>
		/// Shows the add palette, records it as visible, relayouts and logs which palette opened
		/// it.
		/// </summary>
		void HandleAddElements (object sender, EventArgs e)
		{
			_addView.Show ();
			_addViewHidden = false;
			LayoutPads ();

            Analytics.TappedAddMenu (Analytics.AddPalette.SideMenu);
		}

		/// <summary>
		/// Tracks the add palette separately from its view; ShowAddView only flips this flag and
		/// relayouts, without calling _addView.Show.
		/// </summary>
		bool _addViewHidden;

		/// <summary>
		/// Repeated calls are no-ops until the palette is marked visible again.
		/// </summary>
		void HideAddView (bool animated)
		{
			if (_addViewHidden)
				return;
			_addViewHidden = true;
			_addView.Hide ();
			LayoutPads ();
		}

		void ShowAddView (bool animated)
		{
			if (!_addViewHidden)
				return;
			_addViewHidden = false;
			LayoutPads ();
		}

		List<Pad> _pads;

		UIColor _defToolTint;

		UINavigationController _toolsNav;
		UIActionSheet _editActionSheet;
		IntPtr touchThatClosedMenu;
		/// <summary>
		/// Best-effort record of whether the edit menu or its coach mark is showing; set when
		/// ShowSelectionEditMenu starts and cleared on hide or when the coach mark closes.
		/// </summary>
		bool menuProbablyVisible;
		UIPopoverController _popover;
		/// <summary>
		/// Pairs with _popover: the analytics tag reported when that popover is dismissed.
		/// </summary>
		string _popoverReason;
		ElmsContainer _elmsContainer;
		UIView _curModalUI;
		WiringView _wiringView;
		NSTimer _removalTimer;

		const int MinFrameRate = 3;
		const int MaxFrameRate = 15;

		int _curFrameRate;
		NSTimer _redrawTimer;

		/// <summary>
		/// Walks _pads from the last added to the first, so the newest pad sits at the top of the
		/// right edge. Hidden pads still get a frame at the current Y but add no height; visible
		/// pads of heights 150 and 100 land at Y 0 and 151, one point apart.
		/// </summary>
		void LayoutPads ()
		{
			var w = _canvas.Frame.Width;
			// Pads are 200 points wide.
			float scopeW = 200;
			int topY = 0;

			for (var i = _pads.Count - 1; i >= 0; i--) {
				var pad = _pads [i];

				var padH = pad.PreferredHeight;

				var r = new RectangleF (x: w - scopeW, y: topY, width: scopeW, height: padH);

				pad.Frame = r;

				if (!pad.Hidden) {
					topY += (int)r.Height + 1;
				}
			}
		}

		/// <summary>
		/// Closes the editor or tools pad and drops every reference to it, so the next
		/// ShowElementEditor builds a fresh editor.
		/// </summary>
		void HandleElementEditorFinished ()
		{
			RemovePad (_elementEditorPad);
			_elementEditorPad = null;
			_overlay = OverlayState.None;
			LayoutPads ();
			_elementEditor = null;
			_toolsNav = null;
			_elementEditorNav = null;
			SetNeedsDisplay ();
			LayoutSubviews ();
		}

		/// <summary>
		/// Pads are both tracked in _pads for layout and added as subviews of this view.
		/// </summary>
		void AddPad (Pad pad)
		{
			_pads.Add (pad);
			AddSubview (pad);
			LayoutPads ();
		}

        public void OnPadSizeChanged (Pad pad)
        {
            // A pad that changes size shifts every pad below it, so the whole stack is laid out
            // again.
            LayoutPads ();
            pad.SetNeedsDisplay ();
        }

        public void OnPadMoved (Pad pad)
        {
            SetNeedsDisplay ();
        }

		public override void LayoutSubviews ()
		{
            // Falls back to the scope pad when no scope view is visible.
            var activePad = ActiveScopeView != null ? ActiveScopeView.Pad : _scopePad;

            foreach (var spv in _scopeViews) {
                // Time-zoom controls show only on the active scope pad, the editor pad, or the
                // meter pad while it is hidden.
                spv.SetTimeZoomVisibility (spv.Pad == activePad || spv.Pad == _elementEditorPad || (_multimeterPad.Hidden && spv.Pad == _multimeterPad));
            }

            _container.Frame = Bounds;

			_canvas.Frame = Bounds;

            // Rebound on every layout so the recognizer always forwards touches to this view.
            _editRecognizer.CircuitView = this;

			if (_updater != null) {
				// The update interval is 1 / DesiredUpdateFrequency when that is positive, so 20
				// gives 0.05 s; otherwise it is the larger of the circuit's time step and 0.03 s
				// with FastUpdate or 0.1 s without.
				_updater.UpdateInterval = DesiredUpdateFrequency > 0 ? 1.0 / DesiredUpdateFrequency : Math.Max (Settings.FastUpdate ? 0.03 : 0.1, (Circuit == null ? 0 : Circuit.timeStep));
			}
		}

		public event EventHandler CloseCircuit;

		/// <summary>
		/// The simulation is stopped before CloseCircuit is raised; the handler is copied to a
		/// local so an unsubscribe between the test and the call cannot null it.
		/// </summary>
		void HandleCloseCircuit (object sender, EventArgs e)
		{
			//
			// Done
			//
			Stop ();
			var te = CloseCircuit;
			if (te != null) {
				te (this, e);
			}
		}

		/// <summary>
		/// Clears every scope graph, repaints, stops the simulation and turns the switch on to show
		/// the stopped state; setting On from code does not raise the switch's ValueChanged
		/// handler.
		/// </summary>
		public void Stop ()
		{
			foreach (var scope in Circuit.Scopes) {
				scope.resetGraph ();
			}
			Circuit.repaint ();
			Circuit.setStopped (true);
			_stopSwitchSwitch.On = true;
		}

		/// <summary>
		/// Restores the idle timer and unregisters both screen observers added by
		/// ListenForScreenChanges.
		/// </summary>
		public void OnClosed ()
		{
			UIApplication.SharedApplication.IdleTimerDisabled = false;
			NSNotificationCenter.DefaultCenter.RemoveObserver (_screenConnectObserver);
			NSNotificationCenter.DefaultCenter.RemoveObserver (_screenDisconnectObserver);
		}

		/// <summary>
		/// Outside wiring, the tools button toggles the tools overlay: opening swaps any editor pad
		/// for a Tools pad holding the export dialog, closing removes it and clears the editor
		/// references. While wiring, the button only returns to InteractionMode.None.
		/// </summary>
		void HandleToolsMenu (object sender, EventArgs e)
		{
			if (_inter == InteractionMode.None) {
				if (_overlay == OverlayState.Tools) {
					_overlay = OverlayState.None;
				}
				else {
					_overlay = OverlayState.Tools;
				}
				SetToolbarColor ();
				if (_overlay == OverlayState.None) {
					_elementEditor = null;
					_toolsNav = null;
					_elementEditorNav = null;
					RemovePad (_elementEditorPad);
					_elementEditorPad = null;
				} else {
					// The tools view takes the editor's place.
					_elementEditor = null;
					RemovePad (_elementEditorPad);
					_toolsNav = new UINavigationController (new ExportTools (Circuit).Dialog);
					AddPad (_elementEditorPad = new Pad ("Tools", _toolsNav) { DoneButtonVisible = false });
				}
				LayoutPads ();
				SetNeedsDisplay ();
				LayoutSubviews ();
			}
			else {
				SetInteractionMode (InteractionMode.None);
			}
		}

		/// <summary>
		/// A second tap ends wiring. Otherwise wiring is reset, wire mode entered (which drops the
		/// pending menu element) and the wiring help shown modally; its Done ends wiring and
		/// dismisses popovers.
		/// </summary>
		void HandleWiring (object sender, EventArgs e)
		{
			if (_inter == InteractionMode.Wire) {
				EndWiring ();
				return;
			}

			EndWiring ();

			SetInteractionMode (InteractionMode.Wire);

            Analytics.SelectedWiring ();

            var wv = new WiringView ();
            wv.Done += (sender2, e2) => {
                EndWiring ();
                DismissPopovers (false);
            };
            PresentPopover("WireHelp",
                           new SimpleContentViewController (wv) { Title = "Wiring", Dock = this, },
                           _wireButton.View,
                           _wireButton.View.Bounds,
                           UIPopoverArrowDirection.Up);
		}

		/// <summary>
		/// Flips analyzeFlag and sets stopped to its inverse; starting again also sets an undo
		/// mark.
		/// </summary>
		void Handle_stopButtonClicked (object sender, EventArgs e)
		{
			Circuit.analyzeFlag = !Circuit.analyzeFlag;
			Circuit.setStopped(!Circuit.analyzeFlag);
			if (Circuit.analyzeFlag) {
				Circuit.setCircuitUndoMark();
			}
			UpdateUI ();
		}

		/// <summary>
		/// After undo, the restored mouse element, if any, is reopened in the editor and tooltips
		/// are cleared.
		/// </summary>
		void Handle_undoButtonClicked (object sender, EventArgs e)
		{
			Circuit.doUndo();
			if (Circuit.mouseElm != null)
				Circuit.RequestElementEdit (Circuit.mouseElm);
			ClearToolTips ();
		}

		/// <summary>
		/// Collapses the menu target to an empty rect at the origin and hides the menu along with
		/// the status-bar overlay.
		/// </summary>
		public void HideSelectionEditMenu ()
		{
			UIMenuController.SharedMenuController.SetTargetRect (new RectangleF(0, 0, 0, 0), this);
			UIMenuController.SharedMenuController.MenuVisible = false;
			App.Inst.HideStatusBarOverlay();
			menuProbablyVisible = false;
			Console.WriteLine ("Remove watch of frame changes");
		}

		/// <summary>
		/// Computes the bounding box of the touch's frames, then on a later main-loop turn
		/// activates the touch and either shows a coach mark while selecting or a Paste menu
		/// anchored at the circuit's menu point, scaled by the canvas zoom.
		/// </summary>
		public void ShowSelectionEditMenu (CanvasTouch touch, bool touchingElement)
		{
			//
			// Timing is essential here
			//
			var points = touch.GetFrames ().ToList ();
			// Frames are taken in pairs and each pair swapped so the frame with the larger X comes
			// first; an odd final frame is left in place.
			for (var j = 0; j + 1 < points.Count; j += 2) {
				var p = points [j];
				var ps = points [j + 1];
				if (p.X < ps.X) {
					//
					// Swap so p is on the right
					//
					points [j + 1] = p;
					points [j] = ps;
				}
			}
			var l = points.Min (p => p.Frame.Left);
			var t = points.Min (p => p.Frame.Top);
			var r = points.Max (p => p.Frame.Right);
			var b = points.Max (p => p.Frame.Bottom);
			menuProbablyVisible = true;
			// Activation time in seconds from two millisecond values, so a creation stamp of 1000
			// plus a 500 ms minimum gives 1.5.
			var activationTime = (touch.CreationTimeStampMs + touch.MinTouchTimeMs) / 1000.0;
			BeginInvokeOnMainThread (() => {
				// The touch may have ended before this queued block runs; then nothing is shown.
				if (touch.IsInactive)
					return;

				touch.HasActivated (activationTime);

				if (touch.IsSelecting) {
                    if (Settings.ShowCoachMarks) {
						var sm = new TouchOverlayView ("You may edit, copy, \nand move the selected items", () => {
							touchThatClosedMenu = IntPtr.Zero;
							menuProbablyVisible = false;
						});
						App.Inst.ShowStatusBarOverlay (sm.View);
					}
					return;
				}

				string undoAccessibilityLabel = null;
				if (UIMenuController.SharedMenuController.MenuItems != null) {
					undoAccessibilityLabel = UIMenuController.SharedMenuController.MenuItems [0].AccessibilityLabel;
				}

				// Becoming first responder is required for the shared menu to send Paste to this
				// view.
				BecomeFirstResponder ();
				var menuItemPaste = new UIMenuItem ("Paste", new Selector ("Paste:")) { AccessibilityLabel = "Paste" };
				UIMenuController.SharedMenuController.MenuItems = new [] {
					menuItemPaste
				};
				var touchView = (PhoneCanvasView)touch.Canvas;
				// The target rect is in view points: circuit offsets from the box's left and top,
				// and the box size, are multiplied by the canvas ViewScale; menuClientX 120 with l
				// at 100 and scale 2 gives X 40.
				UIMenuController.SharedMenuController.SetTargetRect (new RectangleF ((Circuit.menuClientX - l) * touchView.ViewScale, (Circuit.menuClientY - t) * touchView.ViewScale, (r - l) * touchView.ViewScale, (b - t) * touchView.ViewScale), this);
				UIMenuController.SharedMenuController.MenuVisible = true;
				// The Paste item's label is then replaced with the label saved from the previous
				// first item, which may be null.
				if (UIMenuController.SharedMenuController.MenuItems != null && UIMenuController.SharedMenuController.MenuItems [0].AccessibilityLabel != null) {
					UIMenuController.SharedMenuController.MenuItems [0].AccessibilityLabel = undoAccessibilityLabel;
				}
			});
		}

		/// <summary>
		/// Lets BecomeFirstResponder succeed so the edit menu can target this view.
		/// </summary>
		public override bool CanBecomeFirstResponder {
			get {
				return true;
			}
		}

		public override void Cut (NSObject sender)
		{
			Console.WriteLine ("Not implemented");
		}

		public override void Copy (NSObject sender)
		{
			Console.WriteLine ("Not implemented");
		}

		/// <summary>
		/// Paste places the pending menu element into the circuit and marks the document changed.
		/// </summary>
		public override void Paste (NSObject sender)
		{
			HideSelectionEditMenu ();
			DropMenuElm ();
			MarkChanged ();
		}

		public override void Delete (NSObject sender)
		{
			Console.WriteLine ("Not implemented");
		}

		public override void Select (NSObject sender)
		{
			Console.WriteLine ("Not implemented");
		}

		public override void SelectAll (NSObject sender)
		{
			Console.WriteLine ("Not implemented");
		}

		/// <summary>
		/// Builds a new editor wired to the scope toggle. With an element, the editor pad is
		/// replaced by one titled from the editor (untitled before iOS 7) and Editing begins;
		/// without one, a single hidden NoElementEditor pad is created the first time and kept for
		/// later calls.
		/// </summary>
		void CreateElementEditor (CircuitElm element)
		{
			_elementEditor = new ElementEditor (Handle_multimeterToggleScopeValue);
            _elementEditor.Finished += () => {
                Analytics.ClosedElementEditor ();
                HandleElementEditorFinished ();
            };

			_elementEditor.ContentSizeChanged += () => {
				LayoutSubviews ();
			};

			if (element != null) {

				RemovePad (_elementEditorPad);
				_elementEditor.Element = element;

				if (ios7) {
					_elementEditorNav = _elementEditor.NavigationController;
					_elementEditorPad = new Pad (_elementEditor.Title, _elementEditorNav) { DoneButtonVisible = true };
				} else {
					_elementEditorNav = _elementEditor.NavigationController;
					_elementEditorPad = new Pad ("", _elementEditorNav) { DoneButtonVisible = true };
				}
                _elementEditorPad.GoButtonView = UIButton.FromType (UIButtonType.InfoDark);
                _elementEditorPad.HandleClicked += (sender, e) => {
                    Analytics.ClosedElementEditor ();
                    HandleElementEditorFinished ();
                };
                _elementEditorPad.HandleSizeChanged += (sender, e) => {
                    SetNeedsLayout ();
                };
                _overlay = OverlayState.Editing;
                AddPad (_elementEditorPad);
				SetNeedsDisplay ();
				LayoutPads ();
				LayoutSubviews ();
			} else {
                if (_noElementEditor == null) {
                    _noElementEditor = new NoElementEditor ();
                    _noElementEditorNav = _elementEditorNav = new UINavigationController (_noElementEditor) {
                        NavigationBarHidden = true,
                    };
                    _noElementEditorPad = new Pad("", _noElementEditorNav) { DoneButtonVisible = false, Hidden = true };
                    AddPad (_noElementEditorPad);
                }
				_overlay = OverlayState.Editing;
			}
		}

        /// <summary>
        /// A newly selected element routes through OnSelectedElementChanged, which calls back here
        /// with the same element; that nested call sees it as already selected and does not recurse
        /// further, so the editor update runs twice.
        /// </summary>
        public void ShowElementEditor (CircuitElm element)
        {
            Analytics.LongTouchedOnElement (element);
            try {
                if (element != null && element != _lastSelectedElement) {
                    OnSelectedElementChanged (element);
                }

                Analytics.TappedMoreInfoForElement (element);

                // One editor is reused; later selections only swap its element, and an element
                // given while no editor pad exists gets one.
                if (_elementEditor == null || (element != null && _elementEditorPad == null)) {
                    CreateElementEditor (element);
                } else {
                    _elementEditor.Element = element;
                }

                SetNeedsDisplay ();
                LayoutPads ();
                LayoutSubviews ();
            }
            catch (Exception ex) {
                // Failures are reported and not rethrown, so the caller continues.
                Utils.ReportException(ex);
            }
        }

		void HandleShowElementEditor (object sender, EventArgs e)
		{
			_editMode.EditSelectedElement();
		}

        /// <summary>
        /// Opens the editor for the stored selection, then reapplies editing mode.
        /// </summary>
        void OnSelectedElementChanged ()
		{
			ShowElementEditor (_lastSelectedElement);
			SetEditingMode ();
		}

		/// <summary>
		/// Records the element and its edit properties, an empty array for null, before opening the
		/// editor.
		/// </summary>
		public void OnSelectedElementChanged (CircuitElm element)
		{
			Console.WriteLine ("OnSelectedElementChanged:element = " + element);
			_lastSelectedElement = element;
			_lastSelectedProps = (element == null) ? new EditInfo[]{ } : element.EditInfoList;
			OnSelectedElementChanged ();
		}

        /// <summary>
        /// Only the first element of a selection is edited; an empty list changes nothing.
        /// </summary>
        void OnSelectedElementChanged (List<CircuitElm> selElements)
        {
            if (selElements.Count > 0) {
                OnSelectedElementChanged (selElements [0]);
            }
        }

		/// <summary>
		/// Hides the meter, clears the overlay and every editor reference, relayouts, and hides the
		/// add-view help unless wiring is in progress.
		/// </summary>
		void DismissOverlayItems (bool includePopovers, bool animated)
		{
			HideMultimeter ();

			_overlay = OverlayState.None;
			SetToolbarColor ();
			RemovePad (_elementEditorPad);
			_elementEditorPad = null;
			_elementEditor = null;
			_toolsNav = null;
			_elementEditorNav = null;

			LayoutPads ();
			SetNeedsDisplay ();
			LayoutSubviews ();

			if (_inter != InteractionMode.Wire) {
				HideMessageView (_addViewHelpMessage, animated);
			}
		}

		/// <summary>
		/// Dismisses a live popover, swallowing any exception from its dismissal, logs its reason
		/// afterwards and refreshes toolbar buttons in every case.
		/// </summary>
		public void DismissPopovers (bool animated)
		{
            string reason = null;
            if (_popover != null) {
                reason = _popoverReason;
				try {
					_multimeter.DismissPopovers (animated);
					_popover.Dismiss (animated);
				} catch {
				}
				_popover = null;
				_popoverReason = null;
				SetNeedsDisplay ();
			}
            if (reason != null) {
                Analytics.DismissedPopover (reason);
            }
            UpdateToolbarButtons ();
		}

		/// <summary>
		/// Each PresentPopover overload ends in PresentViewController, which shows the controller
		/// modally.
		/// </summary>
		public void PresentPopover (string reason, UIViewController ed, UIBarButtonItem item)
		{
            PresentViewController (ed, reason);
		}

		void PresentPopover (string reason, UIViewController ed, RectangleF rect, UIPopoverArrowDirection dir)
		{
			PresentPopover (reason, ed, this, rect, dir);
		}

		void PresentPopover (string reason, UIViewController ed, UIView view, RectangleF rect, UIPopoverArrowDirection dir)
		{
            PresentViewController (ed, reason);
		}

        /// <summary>
        /// Any popover is dismissed first; the controller is then wrapped in a new navigation
        /// controller and presented through App, with _curModalUI recording its view.
        /// </summary>
        void PresentViewController(UIViewController ed, string reason)
        {
            _curModalUI = ed.View;
            var nav = new UINavigationController(ed);
            DismissPopovers (false);
            App.Inst.PresentModalViewController (nav);
            Analytics.SawPopover (reason);
        }

		/// <summary>
		/// One popover at a time: an existing one is dismissed before the new controller is built,
		/// and its DidDismiss clears the stored state.
		/// </summary>
		void SetupPopover (UIViewController ed)
		{
			if (_popover != null) {
				DismissPopovers (false);
			}

			_curModalUI = ed.View;
			_popover = new UIPopoverController (ed);
			_popover.DidDismiss += Handle_popoverDidDismiss;
		}

        void Handle_popoverDidDismiss (object sender, EventArgs e)
		{
            if (_popoverReason != null) {
                Analytics.DismissedPopover (_popoverReason);
            }
			_curModalUI = null;
			_popover = null;
            _popoverReason = null;
		}

        /// <summary>
        /// Undo follows the circuit's undo history; each mode button is enabled, with its menu,
        /// only when the actions for the current selection contain that button's key.
        /// </summary>
        void UpdateToolbarButtons()
        {
            if (Circuit == null)
                return;

            _undoButton.Enabled = Circuit.canUndo();

            var editActions = Circuit.GetActionsForElements (Circuit.Selection);
            Action<SelectableButtonItem, string> enableActionIfCan = (button, action) => {
                if (editActions.Contains (action)) {
                    button.Enabled = true;
                    button.Menu = editActions [action];
                }
                else {
                    button.Enabled = false;
                    button.Menu = null;
                }
            };
            enableActionIfCan (_addButton, Circuit.Available (ElementActions.Add));
            enableActionIfCan (_wireButton, Circuit.Available (ElementActions.Wire));
            enableActionIfCan (_scopeButton, Circuit.Available (ElementActions.Scope));
            enableActionIfCan (_meterButton, Circuit.Available (ElementActions.Meter));

            SetToolbarColor ();
        }

		public void UpdateUI ()
		{
			UpdateToolbarButtons ();
		}

		/// <summary>
		/// Pushes _inter into edit mode; while analysis runs with the lock setting, a non-None mode
		/// is reset on a later main-loop turn and the tools stack pops to its root.
		/// </summary>
		void SetEditingMode ()
		{
			_editMode.InteractionMode = _inter;
			if (Settings.LockScreenWhenAnalyzing && Circuit.analyzing) {
				if (_inter != InteractionMode.None)
					BeginInvokeOnMainThread (() => SetInteractionMode (InteractionMode.None));
				if (_toolsNav != null)
					_toolsNav.PopToRootViewController (false);
			}
		}

		void HandleModeHideContainer (EditingMode.ElementsContainer obj)
		{
			_elmsContainer.RemoveFromSuperview ();
			_elmsContainer = null;
		}

		void HandleModeContainerMoved (EditingMode.ElementsContainer obj)
		{
			_elmsContainer.HandleMoved (_canvas);
			SetNeedsDisplay ();
		}

		/// <summary>
		/// Builds an overlay for a moving element group on top of the canvas; the hide handler
		/// removes it and the move handler redraws it.
		/// </summary>
		void HandleModeShowContainer (EditingMode.ElementsContainer obj)
		{
			_elmsContainer = new ElmsContainer (obj, _canvas);
			_canvas.AddSubview (_elmsContainer);
			_elmsContainer.SetNeedsDisplay ();
		}


		/// <summary>
		/// Wire shows the wiring view and drops the pending menu element; None hides the wiring
		/// view. Any other mode throws NotSupportedException.
		/// </summary>
		public void SetInteractionMode (InteractionMode mode)
		{
			_inter = mode;
			bool drop;
			switch (_inter) {
			case InteractionMode.Wire:
				drop = true;
				_wiringView.Show ();
				break;
			case InteractionMode.None:
				drop = false;
				_inter = InteractionMode.None;
				_wiringView.Hide ();
				break;
			default:
				throw new NotSupportedException ();
			}

			if (drop)
				DropMenuElm ();
			SetEditingMode ();
			LayoutSubviews ();
			SetNeedsDisplay ();
		}

		/// <summary>
		/// Clears tooltips before leaving wiring.
		/// </summary>
		void EndWiring ()
		{
			EndTooltips ();
			SetInteractionMode (InteractionMode.None);
			SetNeedsDisplay ();
		}

		public override void TouchesBegan (NSSet touches, UIEvent evt)
		{
			base.TouchesBegan (touches, evt);
		}

		public override void TouchesMoved (NSSet touches, UIEvent evt)
		{
			base.TouchesMoved (touches, evt);
		}

		public override void TouchesCancelled (NSSet touches, UIEvent evt)
		{
			base.TouchesCancelled (touches, evt);
		}

		public override void TouchesEnded (NSSet touches, UIEvent evt)
		{
			base.TouchesEnded (touches, evt);
		}

		public event Action<CrossGraphics.Color> ToolbarColorChanged;

        /// <summary>
        /// Forwards canvas-space touch positions to edit mode. The first move claims the gesture as
        /// Began and marks selecting, an end marks it Failed, and Reset clears selecting for the
        /// next touch.
        /// </summary>
        class EditGestureRecognizer : UIGestureRecognizer {
            public CircuitView CircuitView;
            bool inSelect = false;
            public bool IsSelecting {
                get { return inSelect; }
                private set { inSelect = value; }
            }
            public override void Reset ()
            {
                IsSelecting = false;
                base.Reset ();
            }
            public override void TouchesBegan (NSSet touches, UIEvent evt)
            {
                base.TouchesBegan (touches, evt);
                CircuitView._editMode.TouchBegan (CircuitView.CanvasLocation (this));
            }
            public override void TouchesMoved (NSSet touches, UIEvent evt)
            {
                base.TouchesMoved (touches, evt);
                inSelect = true;
                State = UIGestureRecognizerState.Began;
                CircuitView._editMode.TouchMoved (CircuitView.CanvasLocation (this));
            }
            public override void TouchesEnded (NSSet touches, UIEvent evt)
            {
                base.TouchesEnded (touches, evt);
                State = UIGestureRecognizerState.Failed;
                CircuitView._editMode.TouchEnded (CircuitView.CanvasLocation (this));
            }
            public override void TouchesCancelled (NSSet touches, UIEvent evt)
            {
                base.TouchesCancelled (touches, evt);
            }
        }

        /// <summary>
        /// Pre-iOS 7 mirror of the canvas on the external window, redrawn through the canvas's own
        /// layer drawing.
        /// </summary>
        class ExternalView : UIView {
            CircuitView _cv;

            public ExternalView (CircuitView cv)
            {
                _cv = cv;
                BackgroundColor = UIColor.DarkGray;
                ContentMode = UIViewContentMode.Redraw;
            }

            /// <summary>
            /// Negative origins are clamped to zero so the frame never starts above or left of the
            /// window.
            /// </summary>
            public void SetView (RectangleF visibleRect)
            {
                if (visibleRect.X < 0)
                    visibleRect.X = 0;
                if (visibleRect.Y < 0)
                    visibleRect.Y = 0;

                Frame = visibleRect;
            }

            /// <summary>
            /// Borders centre the canvas: half of (canvas pixels at the external scale minus twice
            /// the frame size), divided by the scale, floored at zero. A 10-inch-wide canvas at 100
            /// pixels per inch, scale 1 and a 400-point frame gives (1000 - 800) / 2 = 100. The
            /// context is offset by origin and border, then scaled about the frame centre before
            /// drawing.
            /// </summary>
            public override void Draw (RectangleF rect)
            {
                var c = UIGraphics.GetCurrentContext ();
                var pixelsPerInch = Globals.EstimatedPixelsPerInch;
                var scale = AppTouch.ExternalScale;
                var origin = Frame.Location;
                var cs = _cv._canvas.CanvasSizeInInches;
                var hborder = ((cs.Width * pixelsPerInch * scale - Frame.Width * 2) / 2) / scale;
                var vborder = ((cs.Height * pixelsPerInch * scale - Frame.Height * 2) / 2) / scale;
                if (hborder < 0)
                    hborder = 0;
                if (vborder < 0)
                    vborder = 0;
                c.TranslateCTM (-origin.X + hborder, -origin.Y + vborder);
                c.TranslateCTM (Frame.Width / 2, Frame.Height / 2);
                c.ScaleCTM (scale, scale);
                c.TranslateCTM (-Frame.Width / 2, -Frame.Height / 2);
                _cv._canvas.DrawLayer (null, c);
            }
        }

        /// <summary>
        /// Passes scroll offset and zoom changes from the scroll view back to the owning
        /// CircuitView.
        /// </summary>
        class ScrollDel : UIScrollViewDelegate
        {
            private CircuitView V;

            public ScrollDel(CircuitView v)
            {
                V = v;
            }

            public override void Scrolled (UIScrollView scrollView)
            {
                V.Scrolled (scrollView.ContentOffset);
            }

            public override void DidZoom (UIScrollView scrollView)
            {
                V.Zoomed (scrollView.ZoomScale);
            }
        }

        /// <summary>
        /// A 32-point strip placed just above the toolbar; the full-width button raises Done, and
        /// the label leaves 42 points on the right for the remove image.
        /// </summary>
        class MessageView : UIView
        {
            public event Action Done;
            UILabel _text;
            public UILabel TextLabel {
                get { return _text; }
            }
            public bool IsVisible {
                get { return Superview != null; }
            }
            public MessageView (RectangleF toolbarFrame)
            {
                var height = 32;
                Frame = new RectangleF (0, toolbarFrame.Top - height, 320, height);
                BackgroundColor = UIColor.White;
                var button = UIButton.FromType (UIButtonType.System);
                button.BackgroundColor = UIColor.White;
                button.Frame = new RectangleF (0, Bounds.Top, Frame.Width, Frame.Height);
                button.TintColor = UIColor.Red;
                button.SetTitle ("", UIControlState.Normal);
                button.AccessibilityLabel = "Error Message Button";
                button.AccessibilityTraits = UIAccessibilityTrait.Button;
                button.TouchUpInside += (sender, e) => {
                    var di = Done;
                    if (di != null)
                        di (); };
                AddSubview (button);
                _text = new UILabel (new RectangleF (0, Bounds.Top, Frame.Width - height - 10, Frame.Height)) {
                    TextAlignment = UITextAlignment.Center,
                    LineBreakMode = UILineBreakMode.TailTruncation,
                    BackgroundColor = UIColor.White,
                    TextColor = UIColor.Gray,
                    Font = UIFont.FromName ("Helvetica", 16),
                };
                AddSubview (_text);
                var removeButton = UIButton.FromType (UIButtonType.Custom);
                removeButton.SetImage (UIImage.FromFile ("removebutton.png"), UIControlState.Normal);
                button.AddSubview (removeButton);

                AccessibilityLabel = "Error Message";
                AccessibilityTraits = UIAccessibilityTrait.StaticText;

                BringSubviewToFront (removeButton);
            }

            /// <summary>
            /// Any touch ending on the strip raises Done, not only taps on the button.
            /// </summary>
            public override void TouchesEnded (NSSet touches, UIEvent evt)
            {
                var di = Done;
                if (di != null)
                    di ();
            }
        }

        /// <summary>
        /// Highlights a group of elements while it moves. The constructor records the start
        /// position in canvas units times ViewScale; each Draw shifts the frame by the container's
        /// movement since then and fills one rectangle per member.
        /// </summary>
        class ElmsContainer : UIView {
            EditingMode.ElementsContainer _container;
            PointF _initialPos;
            float _scale;

            public ElmsContainer (EditingMode.ElementsContainer c, CircuitViewCanvas canvas)
            {
                _container = c;
                _initialPos = new PointF (canvas.ViewToCanvasX(c.Position.X) * canvas.ViewScale, canvas.ViewToCanvasY(c.Position.Y) * canvas.ViewScale);
                _scale = canvas.ViewScale;
                Frame = new RectangleF (_initialPos.X, _initialPos.Y, 0, 0);
                BackgroundColor = UIColor.Clear;
            }

            public void HandleMoved (CircuitViewCanvas canvas)
            {
                SetNeedsDisplay ();
            }

            public override void Draw (RectangleF rect)
            {
                var d = new PointF (_container.Position.X - _initialPos.X, _container.Position.Y - _initialPos.Y);
                Frame = new RectangleF (d.X, d.Y, Bounds.Width, Bounds.Height);

                var c = UIGraphics.GetCurrentContext ();
                var surf = new CGGraphics { Context = c };

                surf.FillStyle = Theme.Current.ElementEditSelection;
                surf.BeginPath ();
                foreach (var p in _container) {
                    Console.WriteLine (p.p.P2);
                    surf.Rect (p.p.P1, p.p2 - p.p);
                }
                surf.Fill ();
            }
        }
    }

    public abstract partial class CircuitCanvas : UIView
	{
		/// <summary>
		/// Fallback for CanvasSizeInInches when no circuit is set.
		/// </summary>
		public readonly static SizeF TheCanvasSizeInInches;

		CircuitFile _file;

		/// <summary>
		/// Canvases only draw: white background, no touch handling and hidden from accessibility.
		/// </summary>
		public CircuitCanvas (RectangleF frame, Circuit.CirSim circuit)
            : base (frame)
        {
			Circuit = circuit;
            BackgroundColor = UIColor.White;
			UserInteractionEnabled = false;
			IsAccessibilityElement = false;
		}

		public Circuit.CirSim Circuit {
			get;
			set;
		}

		/// <summary>
		/// Write-only; assigning a file triggers a repaint.
		/// </summary>
		public CircuitFile File {
			set {
				_file = value;
				Repaint ();
			}
		}

		IGraphics _curGraphics;

		/// <summary>
		/// Wraps the current context through MakeGraphics and hands the dirty rect to DrawCanvas;
		/// when no graphics object results the draw is logged and skipped.
		/// </summary>
		public override void Draw (RectangleF rect)
		{
			//
			// Setup the surface
			//
			var context = UIGraphics.GetCurrentContext ();
			MakeGraphics (context);
			if (_curGraphics == null) {
				Console.WriteLine ("Attempt to draw into nil graphics!");
				return;
			} else {
				DrawCanvas (_curGraphics, rect);
			}
		}

        protected abstract void DrawCanvas(IGraphics g, RectangleF dirtyRect);

		/// <summary>
		/// Exported under the Core Animation selector so a layer, or ExternalView with any context,
		/// can render the canvas; it always draws the full Bounds.
		/// </summary>
		[Export ("drawLayer:inContext:")]
		public void DrawLayer (CALayer layer, CGContext context)
		{
			MakeGraphics (context);
			DrawCanvas (_curGraphics, Bounds);
		}

		public void RequestRepaint ()
		{
			Repaint ();
		}

        /// <summary>
        /// Each coordinate is divided then multiplied by the current frame dimension, which returns
        /// it unchanged for a non-zero frame; a current width or height of zero yields NaN.
        /// </summary>
        public RectangleF ViewFrameInPixels {
            set {
                var f = Frame;
                Frame = new RectangleF (value.Left / f.Width * f.Width,
                                        value.Top / f.Height * f.Height,
                                        value.Width / f.Width * f.Width,
                                        value.Height / f.Height * f.Height);
            }
        }

		public SizeF CanvasSizeInInches
		{
			get {
				return Circuit == null ? TheCanvasSizeInInches : Circuit.canvasSizeInInches;
			}
		}
	}

    public partial class CircuitViewCanvas : CircuitCanvas
    {
	    /// <summary>
	    /// Selection highlights are drawn only while this is None.
	    /// </summary>
	    public InteractionMode InteractionMode { private get; set; }

		public double AverageTime = 0;

		System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch ();

	    /// <summary>
	    /// The enclosing scroll view's zoom, or 1 when the canvas is not inside a scroll view.
	    /// </summary>
	    public float ViewScale
	    {
		    get
		    {
			    var sv = Superview as UIScrollView;
			    if (sv == null)
			    {
				    return 1.0f;
			    }

			    return sv.ZoomScale;
		    }
	    }

        /// <summary>
        /// Draw order matters: circuit and info text inside a saved state, then selection
        /// highlights, then tooltips on top, then the stop message at the bottom right.
        /// </summary>
        protected override void DrawCanvas(IGraphics g, RectangleF dirtyRect)
        {
            var circuit = Circuit;

            if (circuit == null) {
                return;
            }

            g.ViewScale = ViewScale;

            // SidebarEndX is a fixed on-screen width of 2 × (radius + 15) points converted to
            // canvas units by dividing by the zoom, so a radius of 10 gives 50 points, or 25 units
            // at zoom 2.
            circuit.SidebarEndX = (2 * ((VoltageElm.SeVoltageCircleRadius + 10) + 5)) / g.ViewScale;

            //
            // Draw elements
            //
            g.Save ();
            g.Scale (1, 1);

			// With a native side pane, the control-panel scope is created on the first draw that
			// finds none.
			if (Circuit.ControlPanelScope == null && Platform.HasNativeSidePane) {
				Circuit.ControlPanelScope = new Scope ();
			}

			Circuit.DrawBackground = false;
			Circuit.drawCircuit (g);
			Circuit.drawInfoText (g);
            g.Restore ();

            //
            // Draw element editing stuff
            //
            if (InteractionMode == InteractionMode.None) {
                Circuit.handleSelect (g);
            }

            //
            // Draw tooltips last
            //
            Circuit.DrawTooltips (g);

            //
            // Stopped?
            //
            if (Circuit.stopMessage != null && Platform.HasNativeSidePane) {
                g.DrawColor = CircuitElm.CaController.SelectColorStatic;
                g.DrawAlignment = Alignment.Right;
                g.DrawText ("Error: " + Circuit.stopMessage, g.ClientWidth - 5, g.ClientHeight - 5);
            }
        }
    }

	/// <summary>
	/// A canvas that draws nothing itself; setting DrawName requests a redraw only when the value
	/// changes.
	/// </summary>
	public class CircuitBackground : CircuitCanvas
	{
		public static UIFont NameFont = null;

		bool _drawName;

		public bool DrawName
		{
			set
			{
				if (_drawName != value) {
					_drawName = value;
					SetNeedsDisplay ();
				}
			}
		}

        protected override void DrawCanvas(IGraphics g, RectangleF rect)
        {
        }
	}

	[Register ("App")]
	public partial class App : DocumentThumbnailsAppDelegate, IApp
	{

		static App Instance;

		UserInterfaceIdiom _userInterfaceIdiom;
		double? _osVersion;

		public App ()
		{
		}
	    
		public string FullName
		{
			get {
				return System.IO.Path.Combine (BaseDir, Name);
			}
		}

	    public string Url
	    {
		    get {
			    var path = FullName;
			    var bytes = System.Text.Encoding.UTF8.GetBytes(path);
			    return
				    "file://" +
				    Convert.ToBase64String(bytes)
					    .Replace("+", "-")
					    .Replace("/", "_")
					    .Replace("=", "")
				    + ".zim";
		    }
	    }

		public CirSim DefaultCircuit
		{
			get;
			private set;
		}

		public static App Inst
		{
			get;
		    private set;
		}

		public UserInterfaceIdiom UserInterfaceIdiom
		{
			get;
		    private set;
		}

		public Repo Repo
		{
			get;
			private set;
		}

		/// <summary>
		/// The version is read once and cached.
		/// </summary>
		public double OSVersion
		{
			get {
				if (_osVersion == null) {
                    _osVersion = Compatibility.IOSVersion;
				}
				return _osVersion.Value;
			}
		}

        bool _gettingAccel;
        double[] _lastAccel = new [] { 0.0, 0.0, 0.0 };

        /// <summary>
        /// Subscribes once to the shared accelerometer at 0.1 s intervals; later calls return
        /// immediately.
        /// </summary>
        void StartGettingAccel ()
        {
            if (_gettingAccel)
                return;

            _gettingAccel = true;

            var accel = UIAccelerometer.SharedAccelerometer;
            accel.UpdateInterval = 0.1;
            accel.Acceleration += HandleUIAccelerometerSharedAccelerometerAcceleration;
        }

        void HandleUIAccelerometerSharedAccelerometerAcceleration (object sender, UIAccelerometerEventArgs e)
        {
            _lastAccel [0] = e.Acceleration.X;
            _lastAccel [1] = e.Acceleration.Y;
            _lastAccel [2] = e.Acceleration.Z;
        }

        /// <summary>
        /// Starts sampling on first use and copies the latest x, y and z into accel, which needs at
        /// least three slots; until a sample arrives the values are zeros.
        /// </summary>
        public void GetCurrentAccel(double[] accel)
        {
            StartGettingAccel ();

            accel [0] = _lastAccel [0];
            accel [1] = _lastAccel [1];
            accel [2] = _lastAccel [2];
        }

        bool _enabledMic = false;

        /// <summary>
        /// Switches the shared audio session to play-and-record so input and output can run
        /// together.
        /// </summary>
        public void EnableMicrophone()
        {
            var session = MonoTouch.AVFoundation.AVAudioSession.SharedInstance ();
            session.SetCategory (MonoTouch.AVFoundation.AVAudioSession.CategoryPlayAndRecord);
            _enabledMic = true;
        }

        const string CircuitUrl = "circuit://localhost/?d=";

		/// <summary>
		/// Each temporary file from the parts-list dump is attached with a JPEG MIME type under its
		/// own name.
		/// </summary>
		public static void AddPartsListToMail (MFMailComposeViewController mail, Circuit.CirSim circuit)
		{
			var files = new ElementPartsListDump().BuildTmpFiles(circuit);

			foreach (var f in files)
			{
				mail.AddAttachmentData(NSData.FromFile(f.FullName), "image/jpeg", f.Name);
			}
		}

	    /// <summary>
	    /// Before iOS 8 the launching controller presents; later, the root controller of the first
	    /// window that has one presents, animated, and First throws if no window has a root
	    /// controller.
	    /// </summary>
	    public void PresentModalViewController(UIViewController c)
	    {
			if (IOSVersion < 8) {
				LaunchingViewController.PresentModalViewController (c, true);
			} else {
				UIApplication
					.SharedApplication
					.Windows
					.First (x => x.RootViewController != null)
					.RootViewController
					.PresentViewController (c, true, null);
			}
	    }

		/// <summary>
		/// InvokeOnMainThread blocks the caller until a has run on the main thread.
		/// </summary>
		public void BeginForeground(Action a)
	    {
            InvokeOnMainThread (() => a ());
	    }

        /// <summary>
        /// Queues a to the thread pool without waiting for it.
        /// </summary>
        public void BeginBackground (Action a)
        {
            System.Threading.Tasks.Task.Run (() => a ());
        }

        event Action _memoryWarning;

        public event Action MemoryWarning {
            add { _memoryWarning += value; }
            remove { _memoryWarning -= value; }
        }

        /// <summary>
        /// Raises MemoryWarning through a local copy so an unsubscribe during the call cannot null
        /// it.
        /// </summary>
        public void ReceiveMemoryWarning ()
        {
            var di = _memoryWarning;
            if (di != null)
                di ();
        }

        static readonly bool ios7 = IOSVersion >= 7;

        /// <summary>
        /// Adapts popover dismissal to a plain callback supplied at construction.
        /// </summary>
        public class PopoverDidDismiss : UIPopoverControllerDelegate {
            Action action;
            public PopoverDidDismiss(Action action) {
                this.action = action;
            }
            public override void DidDismiss (UIPopoverController popoverController)
            {
                action();
            }
        }
    }
}
