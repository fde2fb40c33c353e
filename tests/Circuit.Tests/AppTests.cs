/*
 * Drives the whole app as a host would. Each test writes the dump to a temporary file and launches
 * App with the file's URL in the launch options. It then pumps the main run loop, acts through
 * toolbar items, touches sent through UIApplication and dialog controls, and checks elements,
 * currents, drawings and exports. Launched ties one app run to a using block and shuts it down on
 * Dispose. The Collection attribute makes xUnit run these tests one at a time with the other tests
 * in the "Host" collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Circuit.Elements;
using Circuit.Touch;
using MonoTouch.AVFoundation;
using MonoTouch.CoreGraphics;
using MonoTouch.Foundation;
using MonoTouch.MessageUI;
using MonoTouch.UIKit;
using Xunit;

namespace Circuit.Tests
{
	/// <summary>
	/// The app on the stand-in host: started as the host starts it, driven as the host drives it.
	/// </summary>
	[Collection ("Host")]
	public class AppTests
	{
		// A 10 V source feeding two 1 kΩ resistors in series through a closed switch.
		const string Dump =
			"$ 5E-06\n" +
			"v 100 300 100 100 0 0 40 10 0 0 0.5\n" +
			"r 100 100 300 100 0 1000\n" +
			"r 300 100 300 300 0 1000\n" +
			"s 300 300 100 300 0 1 false\n";

		static string DumpFile (string more = "")
		{
			// A fresh name for every call gives each launch its own file, so runs cannot read one
			// another's dumps.
			var path = Path.Combine (Path.GetTempPath (), "apptest-" + Guid.NewGuid ().ToString ("N") + ".txt");
			File.WriteAllText (path, Dump + more);
			return path;
		}

		static void Run (double seconds)
		{
			// Pumping the main run loop is what lets the app's timers fire, so simulated time
			// advances only during these calls.
			NSRunLoop.Main.RunUntil (NSDate.FromTimeIntervalSinceNow (seconds));
		}

		static bool RunUntil (Func<bool> done)
		{
			// Polls at most 50 times at 0.1 s each, about 5 s in all, then checks once more so the
			// result reflects the last pump.
			for (var i = 0; i < 50 && !done (); i++)
				Run (0.1);
			return done ();
		}

		sealed class Launched : IDisposable
		{
			public readonly App App = new App ();

			public Launched (string more = "")
			{
				var options = new NSDictionary ();
				// The dump reaches the app only through the launch options' URL key.
				options [UIApplication.LaunchOptionsUrlKey] = NSUrl.FromFilename (DumpFile (more));
				App.FinishedLaunching (UIApplication.SharedApplication, options);
				// The short run after launch lets the first frames happen before any test looks at
				// the circuit.
				Run (0.3);
			}

			public CircuitView View => App.CircuitView;
			public CirSim Circuit => App.DefaultCircuit;
			public CircuitViewCanvas Canvas => View.Subviews.OfType<CircuitViewCanvas> ().First ();

			/// <summary>
			/// nth counts only elements of T, in elmList order. With extra lines, those elements
			/// come after the ones in Dump, so Elm&lt;ResistorElm&gt;(2) is the first resistor the
			/// extra lines add.
			/// </summary>
			public T Elm<T> (int nth = 0) where T : CircuitElm => Circuit.elmList.OfType<T> ().ElementAt (nth);

			/// <summary>
			/// A null current counts as 0.
			/// </summary>
			public double Current (CircuitElm elm) => elm.getCurrent () ?? 0;

			/// <summary>A finger down and up on the element's middle, as the host sends it.</summary>
			public void Tap (CircuitElm elm)
			{
				var s = Canvas.ViewScale;
				// The element's midpoint in canvas units is scaled by ViewScale to get the view
				// point the touch needs.
				Touch (Canvas, new PointF ((elm.X + elm.X2) / 2f * s, (elm.Y + elm.Y2) / 2f * s));
			}

			/// <summary>A finger down at (x, y) moved to (x2, y2), in canvas units, then lifted after during, as the host sends it.</summary>
			public void Drag (float x, float y, float x2, float y2, Action during = null)
			{
				var s = Canvas.ViewScale;
				var touch = new UITouch (Canvas, new PointF (x * s, y * s));
				UIApplication.SharedApplication.SendEvent (new UIEvent (touch));
				touch.MoveTo (new PointF (x2 * s, y2 * s));
				UIApplication.SharedApplication.SendEvent (new UIEvent (touch));
				during?.Invoke ();
				touch.Phase = UITouchPhase.Ended;
				UIApplication.SharedApplication.SendEvent (new UIEvent (touch));
			}

			/// <summary>
			/// Toolbar items and right items are searched together by title, and First throws when
			/// no item has that title.
			/// </summary>
			public UIBarButtonItem Item (string title) => View.ToolbarItems.Concat (View.RightItems).First (i => i.Title == title);

			public void Info () => ((ElementEditorView)View.RightItems.First (i => i.CustomView is ElementEditorView).CustomView)
				.GoButton.SendActionForControlEvents (UIControlEvent.TouchUpInside);

			/// <summary>
			/// The editor is the top Dialog of the last navigation pad, or null when no pad shows
			/// one.
			/// </summary>
			public Dialog Editor => View.Pads.Select (p => p.Controller).OfType<UINavigationController> ()
				.Select (n => n.TopViewController).OfType<Dialog> ().LastOrDefault ();

			public void Dispose ()
			{
				App.WillTerminate (UIApplication.SharedApplication);
				App.Window.Hidden = true;
			}
		}

		/// <summary>
		/// Lists a view and all its descendants, depth first.
		/// </summary>
		static IEnumerable<UIView> All (UIView v) => new [] { v }.Concat (v.Subviews.SelectMany (All));

		[Fact]
		public void StartCommandOpensTheFileDrawsEveryElementAndSimulates ()
		{
			// Main is static and non-public, so it is called through reflection with the dump's
			// path as its only argument.
			var main = typeof (Circuit.Touch.Application).GetMethod ("Main", BindingFlags.Static | BindingFlags.NonPublic);
			Environment.SetEnvironmentVariable ("CIRCUIT_RUN_SECONDS", "1");
			try {
				main.Invoke (null, new object[] { new [] { DumpFile () } });
			} finally {
				// The variable is cleared in finally so that later launches never see it, even
				// when Main throws.
				Environment.SetEnvironmentVariable ("CIRCUIT_RUN_SECONDS", null);
			}
			var app = App.Inst;
			app.Window.Hidden = true;
			Assert.NotNull (app.Repo);
			Assert.EndsWith (".txt", app.Name);
			var circuit = app.DefaultCircuit;
			Assert.Equal (4, circuit.elmList.Count);
			Assert.True (circuit.SimTime > 0);
			// 10 V across two 1 kΩ resistors in series gives 10 / 2000 = 0.005 A, checked to six
			// decimal places.
			Assert.Equal (0.005, circuit.elmList.OfType<ResistorElm> ().First ().getCurrent () ?? 0, 6);

			var canvas = app.CircuitView.Subviews.OfType<CircuitViewCanvas> ().First ();
			// Every element's own drawing operations must appear in the canvas's last drawing.
			Assert.All (circuit.elmList, e => Assert.True (DrawsAll (canvas.LastDrawing.ToString (), e)));
		}

		[Fact]
		public void ToolbarItemsAndTouchesDoWhatTheirCodeSays ()
		{
			using (var a = new Launched ()) {
				// Stop stops the circuit, the next tap starts it again.
				var stop = a.Item ("Stop");
				stop.Tap ();
				// The first run lets a frame already under way finish. Equal times after the next
				// run then show that the simulation has stopped.
				Run (0.2); // a frame already running ends
				var t = a.Circuit.SimTime;
				Run (0.3);
				Assert.Equal (t, a.Circuit.SimTime);
				stop.Tap ();
				Assert.True (RunUntil (() => a.Circuit.SimTime > t));

				// A touch selects; the info button opens its editor pad.
				var r = a.Elm<ResistorElm> ();
				a.Tap (r);
				Assert.Same (r, a.Circuit.mouseElm);
				a.Info ();
				Assert.NotNull (a.Editor);
				Assert.Equal ("Resistance (ohms)", a.Editor.Sections [0].Cells [0].Value.Text);

				// Meter shows the meter pad for the selected element.
				a.Item ("Meter").Tap ();
				Assert.Contains (a.View.Pads, p => p.Content == a.View.Multimeter && !p.Hidden);
				Assert.Same (r, a.View.Multimeter.Element);

				// Scope adds a scope and its pad.
				a.Item ("Scope").Tap ();
				Assert.Single (a.Circuit.Scopes);
				Assert.Contains (a.Canvas.Subviews.OfType<ScopeView> ().Single ().Pad, a.View.Pads);

				// Add shows the palette; a tap on a part adds one.
				a.Item ("Add").Tap ();
				var palette = a.View.Subviews.OfType<AddElementView> ().Single ();
				Assert.False (palette.Hidden);
				palette.Subviews.OfType<UIButton> ().First (b => b.Title (UIControlState.Normal) == "Resistor").SendActionForControlEvents (UIControlEvent.TouchUpInside);
				// Dump holds two resistors, so the palette's one makes three.
				Assert.Equal (3, a.Circuit.elmList.OfType<ResistorElm> ().Count ());

				// Wire enters wiring; tapping it again leaves it.
				var wiring = a.View.Subviews.OfType<WiringView> ().Single ();
				a.Item ("Wire").Tap ();
				Assert.False (wiring.Hidden);
				a.Item ("Wire").Tap ();
				Assert.True (wiring.Hidden);

				// Done leaves any mode and clears the selection.
				a.Item ("Wire").Tap ();
				a.Item ("Done").Tap ();
				Assert.True (wiring.Hidden);
				Assert.Null (a.Circuit.mouseElm);
				Assert.Empty (a.Circuit.selectedElements);
			}
		}

		static void Press (UIButton b) => b.SendActionForControlEvents (UIControlEvent.TouchUpInside);

		UIButton AddButton (Launched a) => ((ElementEditorView)a.View.RightItems.First (i => i.CustomView is ElementEditorView).CustomView).AddButton;

		[Fact]
		public void PadsShowLaidOutAndInfoOpensAnEditorAfterInfoWithNothingSelected ()
		{
			using (var a = new Launched ()) {
				// Info and the add button are pressed with nothing selected and again with the
				// resistor selected. After that, a tap and Info must still open the resistor's
				// editor.
				a.Info ();
				Press (AddButton (a));
				var r = a.Elm<ResistorElm> ();
				a.Tap (r);
				Press (AddButton (a));
				a.Tap (r);
				a.Info ();
				Assert.Equal ("Resistance (ohms)", a.Editor.Sections [0].Cells [0].Value.Text);
				a.Item ("Meter").Tap ();
				Run (0.3);
				// Opening the meter adds no scope.
				Assert.Empty (a.Circuit.Scopes);
				foreach (var pad in a.View.Pads.Where (p => !p.Hidden)) {
					Assert.Equal (200, pad.Frame.Width);
					Assert.True (pad.Content.Frame.Height > 0);
					// Every visible pad is 200 wide and exactly its preferred height.
					Assert.Equal (pad.PreferredHeight, pad.Frame.Height);
				}
				// Only the editor pad and the meter pad are visible.
				Assert.Equal (2, a.View.Pads.Count (p => !p.Hidden));
			}
		}

		[Fact]
		public void FirstChangeAfterOpeningIsSavedAndUndone ()
		{
			using (var a = new Launched ()) {
				var opened = a.Circuit.DumpCircuit ();
				a.Tap (a.Elm<SwitchElm> ());
				Assert.NotEqual (opened, a.Circuit.DumpCircuit ());
				// The repo's current revision already holds the changed dump, so the tap's change
				// was stored at once.
				Assert.Equal (a.Circuit.DumpCircuit (), new CircuitRepo (a.App.Repo, a.App.File).CurrentRevisionDump);
				// Tapping toolbar item 7 must bring back the dump as it was opened.
				a.View.ToolbarItems [7].Tap ();
				Assert.Equal (opened, a.Circuit.DumpCircuit ());
			}
		}

		[Fact]
		public void StopSwitchStopsAndStartsTheCircuit ()
		{
			using (var a = new Launched ()) {
				// The second right item's custom view is a switch. Turning it on stops the
				// simulation and turning it off starts it again.
				var sw = (UISwitch)a.View.RightItems [1].CustomView;
				sw.On = true;
				sw.SendActionForControlEvents (UIControlEvent.ValueChanged);
				Run (0.2);
				var t = a.Circuit.SimTime;
				Run (0.3);
				Assert.Equal (t, a.Circuit.SimTime);
				sw.On = false;
				sw.SendActionForControlEvents (UIControlEvent.ValueChanged);
				Assert.True (RunUntil (() => a.Circuit.SimTime > t));
			}
		}

		[Fact]
		public void PaletteOffersEachCategoryAndSearchDropsInViewAndCloses ()
		{
			using (var a = new Launched ()) {
				a.Item ("Add").Tap ();
				var palette = a.View.Subviews.OfType<AddElementView> ().Single ();
				Func<string, UIButton> button = t => palette.Subviews.OfType<UIButton> ().First (b => b.Title (UIControlState.Normal) == t);
				Press (button ("Digital"));
				Press (button ("Silicon"));
				Press (button ("Analog"));
				var search = palette.Subviews.OfType<UITextField> ().Single ();
				search.Text = "relay";
				search.SendActionForControlEvents (UIControlEvent.EditingDidEnd);
				// After the search, the four category buttons are followed by one result button
				// titled with the search text.
				Assert.Equal (new [] { "Basic", "Analog", "Silicon", "Digital", "relay" }, palette.Subviews.OfType<UIButton> ().Select (b => b.Title (UIControlState.Normal)));
				Press (button ("relay"));
				var relay = a.Elm<RelayElm> ();
				var b = a.View.Bounds;
				// Dividing the bounds by the zoom gives the canvas area on screen, and the new
				// relay's first post must lie inside it.
				var shown = new RectangleF (b.X / a.View.ZoomScale, b.Y / a.View.ZoomScale, b.Width / a.View.ZoomScale, b.Height / a.View.ZoomScale);
				Assert.True (shown.Contains (relay.X, relay.Y));
				a.Item ("Add").Tap ();
				Assert.True (palette.Hidden);
				// Add is reopened so that Done is seen to close the palette too.
				a.Item ("Add").Tap ();
				a.Item ("Done").Tap ();
				Assert.True (palette.Hidden);
			}
		}

		/// <summary>
		/// Gives the first argument of the view's last Polyline call, or null before the view has
		/// drawn or when it drew no polyline.
		/// </summary>
		static CrossGraphics.CGGraphics.DrawOp Trace (UIView v) => v.LastDrawing == null ? null : v.LastDrawing.Calls
			.Where (c => c.Name == "Polyline").Select (c => (CrossGraphics.CGGraphics.DrawOp)c.Args [0]).LastOrDefault ();

		static void Touch (UIView view, float y)
		{
			var touch = new UITouch (view, new PointF (50, y));
			UIApplication.SharedApplication.SendEvent (new UIEvent (touch));
			touch.Phase = UITouchPhase.Ended;
			UIApplication.SharedApplication.SendEvent (new UIEvent (touch));
		}

		[Fact]
		public void ScopeFollowsTheSelectionMeterLinesToggleTheirTrackAndTheSliderScalesIt ()
		{
			using (var a = new Launched ()) {
				var r = a.Elm<ResistorElm> ();
				a.Tap (r);
				a.Item ("Scope").Tap ();
				var scope = a.Circuit.Scopes.Single ();
				var sv = a.Canvas.Subviews.OfType<ScopeView> ().Single ();
				// The scope is ready once its trace is drawn in its single track's colour.
				Assert.True (RunUntil (() => Trace (sv) != null && Trace (sv).Color == scope.Tracks.Single ().Color));
				var y = Trace (sv).Coords [1];
				var slider = sv.Pad.Content.Subviews.OfType<UISlider> ().Single ();
				slider.Value = 1;
				slider.SendActionForControlEvents (UIControlEvent.ValueChanged);
				// Moving the slider to 1 must shift the trace's first y coordinate by more than
				// 40.
				Assert.True (RunUntil (() => Trace (sv) != null && Trace (sv).Coords [1] > y + 40));
				Assert.Same (r, scope.Tracks.Single ().Element);
				var v = a.Elm<VoltageElm> ();
				a.Tap (v);
				// Tapping another element moves the scope's single track to it.
				Assert.Same (v, scope.Tracks.Single ().Element);

				a.Item ("Meter").Tap ();
				Assert.True (RunUntil (() => a.View.Multimeter.Frame.Height > 60));
				Touch (a.View.Multimeter, 2); // above the first line
				Assert.Same (v, scope.Tracks.Single ().Element);
				Touch (a.View.Multimeter, 50); // the voltage across it
				a.Item ("Done").Tap ();
				// After Done, the circuit is marked changed and run, so the meter's added track is
				// checked after that update.
				a.Circuit.MarkChanged ();
				Run (0.3);
				var kept = a.Circuit.Scopes.SelectMany (s => s.Tracks).Single (t => t.Element == v);
				Assert.Equal (2, kept.Index);
				// A second touch on the same meter line removes the track it added.
				Touch (a.View.Multimeter, 50);
				Assert.DoesNotContain (a.Circuit.Scopes.SelectMany (s => s.Tracks), t => t.Element == v);
			}
		}

		[Fact]
		public void TapOnSwitchTogglesItAndTheSimulationFollows ()
		{
			using (var a = new Launched ()) {
				var r = a.Elm<ResistorElm> ();
				// With the switch closed, 0.005 A flows. Tapping the switch opens it and the
				// current falls below 1e-6.
				Assert.True (RunUntil (() => Math.Abs (a.Current (r)) > 0.004));
				a.Tap (a.Elm<SwitchElm> ());
				Assert.True (RunUntil (() => Math.Abs (a.Current (r)) < 1e-6));
			}
		}

		// A 10 V source with a 1 kOhm resistor at one post, their other posts free.
		const string Open = "v 400 288 400 96 0 0 40 10 0 0 0.5\nr 400 96 592 96 0 1000\n";

		[Fact]
		public void WireDragJoinsPostsAndIsSplitOverThePostsItCrosses ()
		{
			using (var a = new Launched (Open)) {
				// The third resistor is the one from Open, after Dump's two.
				var r = a.Elm<ResistorElm> (2);
				a.Tap (r);
				a.Item ("Wire").Tap ();
				// Dragging from the resistor's free post to the source's free post makes exactly
				// one wire with those ends. That closes a 10 V loop through 1 kΩ, so 0.01 A flows.
				a.Drag (592, 96, 400, 288);
				Assert.Equal ((592, 96, 400, 288), a.Circuit.elmList.OfType<WireElm> ().Select (w => (w.X, w.Y, w.X2, w.Y2)).Single ());
				Assert.True (RunUntil (() => Math.Abs (Math.Abs (a.Current (r)) - 0.01) < 1e-6));

				// The new vertical wire runs across the resistor's post at (592, 96) and must end
				// up as two wires meeting there. Skip(1) leaves out the wire from the first drag.
				a.Drag (592, 48, 592, 144);
				Assert.Equal (new [] { (592, 48, 592, 96), (592, 96, 592, 144) }, a.Circuit.elmList.OfType<WireElm> ().Skip (1).Select (w => (w.X, w.Y, w.X2, w.Y2)));
			}
		}

		[Fact]
		public void DragMovesTheSelectionByGridStepsShowingItAndUndoPutsItBack ()
		{
			// A resistor 3 grid steps right of the wire ends from the source it would close a loop with.
			using (var a = new Launched ("v 400 288 400 96 0 0 40 10 0 0 0.5\nw 400 96 592 96 0\nw 400 288 592 288 0\nr 640 96 640 288 0 1000\n")) {
				var r = a.Elm<ResistorElm> (2);
				a.Tap (r);
				var before = a.Canvas.Subviews;
				UIView shown = null;
				// During the drag a new canvas subview shows the moved selection and draws. After
				// the finger lifts, that view is gone.
				a.Drag (640, 192, 592, 192, () => {
					shown = a.Canvas.Subviews.Except (before).Single ();
					Run (0.2);
					Assert.NotNull (shown.LastDrawing);
				});
				Assert.Null (shown.Superview);
				// Moving 48 left puts the resistor on the wire ends at x 592, closing the loop
				// through it: 10 V / 1 kΩ = 0.01 A.
				Assert.Equal ((592, 96, 592, 288), (r.X, r.Y, r.X2, r.Y2));
				Assert.True (RunUntil (() => Math.Abs (Math.Abs (a.Current (r)) - 0.01) < 1e-6));

				Assert.True (RunUntil (() => a.View.ToolbarItems [7].Enabled));
				a.View.ToolbarItems [7].Tap ();
				// Toolbar item 7, once enabled, puts the resistor back at x 640.
				Assert.Equal (640, a.Elm<ResistorElm> (2).X);
			}
		}

		[Fact]
		public void DumpWithUnknownLineAndScopeOfMissingElementOpensAndRuns ()
		{
			// "?" is no registered type code, and the scope line fails with a caught parse error.
			// Both lines are reported while the four Dump elements still load and run.
			using (var a = new Launched ("? 1 2 3 4 0\no 1 0.1 1 -1 1 1 4 0\n")) {
				Assert.True (RunUntil (() => All (a.View).OfType<UILabel> ().Any (l => l.Text != null && l.Text.StartsWith ("Error: Bad dump line \"o 1 "))));
				Assert.Equal (4, a.Circuit.elmList.Count);
				Assert.True (RunUntil (() => Math.Abs (a.Current (a.Elm<ResistorElm> ())) > 0.004));
			}
		}

		[Fact]
		public void CircuitErrorShowsMessageThatATapHides ()
		{
			using (var a = new Launched ()) {
				a.Circuit.ReportError ("singular matrix", null);
				Run (0.1);
				var label = All (a.View).OfType<UILabel> ().Single (l => l.Text == "Error: singular matrix");
				var message = label.Superview;
				Assert.Same (a.View, message.Superview);
				// Ending a touch on the message view removes it from its superview.
				message.TouchesEnded (null, null);
				Assert.Null (message.Superview);
			}
		}

		[Fact]
		public void SecondScreenMirrorsTheCanvasAndTheDevicesReachTheCircuit ()
		{
			// A microphone driving a speaker, grounded by 0 V rails.
			var devices = "A 400 100 464 100 0 2\nM 500 100 600 100 0 2\nk 500 100 500 200 0 8 1\n" +
				"R 500 200 492 160 0 0 40 0 0 0 0.5\nR 600 100 592 60 0 0 40 0 0 0 0.5\n";
			CirSim closed;
			using (var a = new Launched (devices)) {
				closed = a.Circuit;
				// Connecting a screen must give it a window whose canvas mirrors this circuit and
				// draws every element. Disconnecting the screen removes that canvas.
				var screen = UIScreen.Connect (new SizeF (1024, 768));
				Run (0.3);
				var mirror = UIApplication.SharedApplication.Windows.Where (w => w.Screen == screen)
					.SelectMany (w => w.Subviews.OfType<CircuitViewCanvas> ()).Single (c => c.Circuit == a.Circuit);
				Assert.All (a.Circuit.elmList, e => Assert.True (DrawsAll (mirror.LastDrawing.ToString (), e)));
				screen.Disconnect ();
				Assert.Null (mirror.Superview);

				var accel = a.Elm<AccelerometerElm> ();
				UIAccelerometer.SharedAccelerometer.Report (0.25, 0, 0);
				// A reported reading of 0.25 must appear as 0.5 V on the accelerometer element's
				// first post.
				Assert.True (RunUntil (() => Math.Abs (accel.Volts [0] - 0.5) < 1e-6));

				// Only samples played after this point count, and any sample above 1e-4 counts as
				// sound.
				int start = AVAudioOutputNode.Speaker.Played.Length;
				Func<bool> loud = () => AVAudioOutputNode.Speaker.Played.Skip (start).Any (s => s > 1e-4);
				Assert.False (loud ());
				var sound = Enumerable.Repeat (0.5f, 100000).ToArray ();
				// The microphone is fed 100000 samples of 0.5 on every poll until the speaker
				// plays something.
				Assert.True (RunUntil (() => { AVAudioInputNode.Microphone.Hear (sound); return loud (); }));
			}
			// A closed circuit's view no longer mirrors onto a screen connected later.
			var later = UIScreen.Connect (new SizeF (1024, 768));
			Run (0.3);
			Assert.DoesNotContain (UIApplication.SharedApplication.Windows.Where (w => w.Screen == later)
				.SelectMany (w => w.Subviews.OfType<CircuitViewCanvas> ()), c => c.Circuit == closed);
			later.Disconnect ();
		}

		static DialogElement Row (Launched a, CircuitElm elm)
		{
			a.Tap (elm);
			a.Info ();
			// The first cell of the first section holds the element's first edit value.
			return a.Editor.Sections [0].Cells [0];
		}

		[Fact]
		public void ValueRowCommitsNumbersOnlyStepsByDecadesAndUndoRestores ()
		{
			using (var a = new Launched ()) {
				var r = a.Elm<ResistorElm> ();
				var row = (DialogValue)Row (a, r);
				var input = row.Subviews.OfType<UITextField> ().Single ();
				var changed = 0;
				a.Circuit.PropertyChanged += (s, e) => changed++;

				input.Text = "2200";
				input.SendActionForControlEvents (UIControlEvent.EditingDidEnd);
				Assert.Equal (2200, r.getEditInfo (0).Value);
				Assert.True (changed > 0);
				// 2200 Ω in series with the other 1000 Ω gives 10 / 3200 A.
				Assert.True (RunUntil (() => Math.Abs (a.Current (r) - 10 / 3200.0) < 1e-6));
				Assert.Equal (a.Circuit.DumpCircuit (), new CircuitRepo (a.App.Repo, a.App.File).CurrentRevisionDump);

				input.Text = "lots";
				input.SendActionForControlEvents (UIControlEvent.EditingDidEnd);
				Assert.Equal (2200, r.getEditInfo (0).Value);
				// Text that is not a number leaves the value alone and puts "2200" back in the
				// field.
				Assert.Equal ("2200", input.Text);

				var buttons = row.Subviews.OfType<UIButton> ().ToList ();
				buttons [1].SendActionForControlEvents (UIControlEvent.TouchUpInside);
				// Button 1 steps 2200 up to the next decade, 10000, and button 0 then steps down
				// to 1000.
				Assert.Equal (10000, r.getEditInfo (0).Value);
				buttons [0].SendActionForControlEvents (UIControlEvent.TouchUpInside);
				Assert.Equal (1000, r.getEditInfo (0).Value);

				buttons [1].SendActionForControlEvents (UIControlEvent.TouchUpInside);
				Assert.True (RunUntil (() => a.View.ToolbarItems [7].Enabled));
				a.View.ToolbarItems [7].Tap ();
				// After stepping up again, toolbar item 7 puts the value back to 1000.
				Assert.Equal (1000, a.Elm<ResistorElm> ().getEditInfo (0).Value);
			}
		}

		[Fact]
		public void SwitchRowAndChoiceRowChangeTheirElement ()
		{
			using (var a = new Launched ()) {
				var sw = a.Elm<SwitchElm> ();
				var row = (DialogSwitch)Row (a, sw); // the tap opened the switch
				var on = row.Subviews.OfType<UISwitch> ().Single ();
				Assert.False (on.On);
				on.On = true;
				on.SendActionForControlEvents (UIControlEvent.ValueChanged);
				Assert.Equal (1, sw.getEditInfo (0).ChoiceIndex);

				var v = a.Elm<VoltageElm> ();
				a.Tap (v);
				a.Info ();
				var choice = a.Editor.Sections.SelectMany (s => s.Cells).OfType<DialogChoice> ().First ();
				var dialog = a.Editor;
				// Selecting the choice row pushes a list, and selecting its row 1 sets choice
				// index 1, which the row then shows as "AC".
				dialog.TableView.Delegate.RowSelected (dialog.TableView, IndexOf (dialog, choice));
				var list = (UITableViewController)dialog.NavigationController.TopViewController;
				list.TableView.Delegate.RowSelected (list.TableView, NSIndexPath.FromRowSection (1, 0));
				Assert.Equal (1, v.getEditInfo (choice.Value.ValueIndex).ChoiceIndex);
				Assert.Contains (choice.Subviews.OfType<UILabel> (), l => l.Text == "AC");
			}
		}

		// A -5 V source across 1.8 kOhm, and a 7812A regulator.
		const string More = "v 500 300 600 100 0 0 40 -5 0 0 0.5\nr 600 100 600 300 0 1800\nw 600 300 500 300 0\nV 700 200 716 200 0 7812A\n";

		[Fact]
		public void EquationRowSetsTheExpressionOfADependentSource ()
		{
			using (var a = new Launched (More)) {
				// The second source and third resistor are the ones from More.
				var v = a.Elm<VoltageElm> (1);
				var r = a.Elm<ResistorElm> (2);
				Row (a, v);
				var dialog = a.Editor;
				var cells = dialog.Sections.SelectMany (s => s.Cells).ToList ();
				var input = cells.OfType<DialogText> ().Single ().Subviews.OfType<UITextField> ().Single ();
				input.Text = "3.6";
				input.SendActionForControlEvents (UIControlEvent.EditingDidEnd);
				dialog.TableView.Delegate.RowSelected (dialog.TableView, IndexOf (dialog, cells.OfType<DialogChoice> ().Single ()));
				var list = (UITableViewController)dialog.NavigationController.TopViewController;
				list.TableView.Delegate.RowSelected (list.TableView, NSIndexPath.FromRowSection (6, 0));
				// With the text 3.6 and list row 6 chosen, 3.6 V across 1.8 kΩ gives 0.002 A.
				Assert.True (RunUntil (() => Math.Abs (Math.Abs (a.Current (r)) - 0.002) < 1e-9));
				Assert.False (a.Circuit.HasError);

				// The missing ')' makes the expression fail. The error is reported while the
				// current stays at 0.002 A from the last good expression.
				input.Text = "sin(t";
				input.SendActionForControlEvents (UIControlEvent.EditingDidEnd);
				Assert.True (RunUntil (() => a.Circuit.HasError));
				Run (0.2);
				Assert.Equal (0.002, Math.Abs (a.Current (r)), 9);
			}
		}

		[Fact]
		public void SliderSetsTheValueAndDecadeButtonsKeepTheSign ()
		{
			using (var a = new Launched (More)) {
				var r = a.Elm<ResistorElm> ();
				var slider = Row (a, r).Subviews.OfType<UISlider> ().Single ();
				slider.Value = 1;
				slider.SendActionForControlEvents (UIControlEvent.ValueChanged);
				Assert.Equal (1e6, r.getEditInfo (0).Value);
				// A slider at 1 sets 1e6 Ω, in series with 1000 Ω, giving 10 / 1001000 A.
				Assert.True (RunUntil (() => Math.Abs (a.Current (r) - 10 / 1001000.0) < 1e-9));

				var v = a.Elm<VoltageElm> (1);
				Row (a, v).Subviews.OfType<UIButton> ().Last ().SendActionForControlEvents (UIControlEvent.TouchUpInside);
				// The last button steps -5 to -10, keeping the sign, so 10 V / 1800 Ω flows and
				// nothing stops the circuit.
				Assert.Equal (-10, v.getEditInfo (0).Value);
				Assert.True (RunUntil (() => Math.Abs (Math.Abs (a.Current (a.Elm<ResistorElm> (2))) - 10 / 1800.0) < 1e-9));
				Assert.Null (a.Circuit.stopMessage);
			}
		}

		[Fact]
		public void RegulatorEditorShowsThePartItUses ()
		{
			using (var a = new Launched (More)) {
				// The dump's "7812A" shows in the editor as the value 7812.
				Assert.Equal (7812, ((DialogValue)Row (a, a.Elm<IC78xxElm> ())).Value.Value);
			}
		}

		static NSIndexPath IndexOf (Dialog d, DialogElement e)
		{
			for (var s = 0; s < d.Sections.Count; s++)
				for (var r = 0; r < d.Sections [s].Cells.Count; r++)
					if (d.Sections [s].Cells [r] == e)
						return NSIndexPath.FromRowSection (r, s);
			// Returns null when the cell is in no section.
			return null;
		}

		/// <summary>
		/// Attachment bytes are read as UTF-8 text so they can be searched like drawing listings.
		/// </summary>
		static string Drawn (NSData d) => System.Text.Encoding.UTF8.GetString (d.ToArray ());

		/// <summary>True when the drawing holds every shape the element draws.</summary>
		static bool DrawsAll (string drawing, CircuitElm elm)
		{
			var g = new CrossGraphics.CGGraphics ();
			elm.Draw (g);
			// The element is drawn into a fresh CGGraphics. Each operation, formatted as its kind
			// followed by its coordinates in the invariant culture, must occur somewhere in the
			// drawing text.
			return g.Operations.All (o => drawing.Contains (o.Kind + " " + string.Join (" ", o.Coords.Select (c => c.ToString (System.Globalization.CultureInfo.InvariantCulture)))));
		}

		/// <summary>The box, in page units, of each shape a listing draws, through the SaveState, RestoreState, ScaleCTM and TranslateCTM before it.</summary>
		static IEnumerable<RectangleF> Shapes (string listing)
		{
			var saved = new Stack<float[]> ();
			// The transform holds only a uniform scale and an offset. Arrays are replaced, never
			// changed, so SaveState can push the current reference as it is.
			var t = new [] { 1f, 0f, 0f }; // scale, x, y
			foreach (var w in listing.Split ('\n').Select (l => l.Split (' '))) {
				// After a CTM call the numbers start at the second word, and for any other call at
				// the third. Only the leading run of numbers is used.
				var n = w.Skip (w [0].EndsWith ("CTM") ? 1 : 2).TakeWhile (v => float.TryParse (v, System.Globalization.CultureInfo.InvariantCulture, out _))
					.Select (v => float.Parse (v, System.Globalization.CultureInfo.InvariantCulture)).ToArray ();
				if (w [0] == "SaveState")
					saved.Push (t);
				else if (w [0] == "RestoreState")
					t = saved.Pop ();
				else if (w [0] == "ScaleCTM")
					t = new [] { t [0] * n [0], t [1], t [2] };
				else if (w [0] == "TranslateCTM")
					t = new [] { t [0], t [1] + t [0] * n [0], t [2] + t [0] * n [1] };
				else if (n.Length >= 2) {
					// FillRect and oval calls give x y width height, which become corners. Every
					// other call's numbers are taken as x y pairs. Under {2, 20, 10}, FillRect 1 1
					// 3 3 has corners (1,1) and (4,4) and a box from (22,12) to (28,18).
					var p = w [0] == "FillRect" || w [0].EndsWith ("Oval") ? new [] { n [0], n [1], n [0] + n [2], n [1] + n [3] } : n;
					var xs = p.Where ((v, i) => i % 2 == 0).Select (x => t [1] + t [0] * x).ToList ();
					var ys = p.Where ((v, i) => i % 2 == 1).Select (y => t [2] + t [0] * y).ToList ();
					yield return RectangleF.FromLTRB (xs.Min (), ys.Min (), xs.Max (), ys.Max ());
				}
			}
		}

		static void Touch (UIView view, PointF at)
		{
			var touch = new UITouch (view, at);
			UIApplication.SharedApplication.SendEvent (new UIEvent (touch));
			touch.Phase = UITouchPhase.Ended;
			UIApplication.SharedApplication.SendEvent (new UIEvent (touch));
		}

		static void Flip (DialogElement row)
		{
			var on = row.Subviews.OfType<UISwitch> ().Single ();
			on.On = !on.On;
			on.SendActionForControlEvents (UIControlEvent.ValueChanged);
		}

		/// <summary>The Tools item opens the tools view; the rows are the options, then Mail and Print.</summary>
		static IList<DialogElement> ToolRows (Launched a)
		{
			// Right item 4 opens the tools view, and tapping it again closes it. Rows 4 and 5 are
			// Mail and Print.
			a.View.RightItems [4].Tap ();
			return a.Editor.Sections [0].Cells;
		}

		/// <summary>
		/// The controller that the first rooted window's root presents, or null when it presents
		/// none.
		/// </summary>
		static UIViewController Presented => UIApplication.SharedApplication.Windows.First (w => w.RootViewController != null).RootViewController.PresentedViewController;

		static MFMailComposeViewController Mailed (DialogElement mail)
		{
			Touch (mail, new PointF (1, 1));
			return (MFMailComposeViewController)Presented;
		}

		static IEnumerable<CGContext> Printed (DialogElement print)
		{
			Touch (print, new PointF (1, 1));
			return UIPrintInteractionController.SharedPrintController.Pages;
		}

		static RectangleF PrintedArea => UIPrintInteractionController.SharedPrintController.PrintPageRenderer.PrintableRect;

		[Fact]
		public void ToolsItemTogglesToolsViewThatMailsTheExportWithItsPartsAndPrints ()
		{
			using (var a = new Launched ()) {
				var rows = ToolRows (a);
				MFMailComposeViewController last = null;
				foreach (var (mime, ending) in new [] { ("application/pdf", MFMailComposeResult.Sent), ("image/png", MFMailComposeResult.Cancelled) }) {
					// Each mail must present a new compose sheet. Its first attachment is the
					// whole drawing, followed by one JPEG per element class, named after the class
					// and drawing that class's first element.
					var sheet = Mailed (rows [4]);
					Assert.NotSame (last, sheet);
					var mail = sheet.Attachments;
					Assert.Equal (mime, mail [0].MimeType);
					Assert.All (a.Circuit.elmList, e => Assert.True (DrawsAll (Drawn (mail [0].Data), e)));
					var kinds = a.Circuit.elmList.GroupBy (e => e.GetType ()).ToList ();
					Assert.Equal (kinds.Count, mail.Skip (1).Count ());
					Assert.All (kinds, k => {
						var part = Assert.Single (mail, m => m.FileName == k.Key.Name + ".jpg");
						Assert.Equal ("image/jpeg", part.MimeType);
						Assert.True (DrawsAll (Drawn (part.Data), k.First ()));
					});
					// Finishing the sheet, whether sent or cancelled, must take it away.
					sheet.Finish (ending);
					Assert.Null (Presented);
					last = sheet;
					// Row 0 is flipped after the first round, and the second round's first
					// attachment must then be PNG.
					Flip (rows [0]);
				}
				var page = Assert.Single (Printed (rows [5])).ToString ();
				Assert.All (a.Circuit.elmList, e => Assert.True (DrawsAll (page, e)));
				// Every printed shape must lie inside the page renderer's printable rectangle.
				Assert.All (Shapes (page), s => Assert.True (PrintedArea.Contains (s)));
				a.View.RightItems [4].Tap ();
				Assert.Null (a.Editor);
			}
		}

		[Fact]
		public void CropKeepsEveryShapeInTheExportedAreaAndPageAndBlackAndWhiteDrawsNoOtherColour ()
		{
			using (var a = new Launched ()) {
				var rows = ToolRows (a);
				// With rows 1 and 2 flipped, every shape must stay inside each attachment's stated
				// size and inside the printable area.
				Flip (rows [1]);
				Flip (rows [2]);
				var mail = Mailed (rows [4]).Attachments.Select (m => Drawn (m.Data)).ToList ();
				var pages = Printed (rows [5]).Select (p => p.ToString ()).ToList ();
				foreach (var drawn in mail) {
					// Each listing states its own size as "{Width=…, Height=…}", and that size is
					// the area the shapes must fit in.
					var size = System.Text.RegularExpressions.Regex.Match (drawn, @"\{Width=([\d.]+), Height=([\d.]+)\}").Groups;
					var area = new RectangleF (0, 0, float.Parse (size [1].Value), float.Parse (size [2].Value));
					Assert.All (Shapes (drawn), s => Assert.True (area.Contains (s)));
				}
				Assert.All (pages.SelectMany (Shapes), s => Assert.True (PrintedArea.Contains (s)));
				var colours = System.Text.RegularExpressions.Regex.Matches (mail [0] + string.Concat (pages), @"R = \d+, G = \d+, B = \d+");
				// Every colour in the main attachment and the pages must be pure black or pure
				// white, and at least one colour must appear.
				Assert.All (colours, c => Assert.Contains (c.Value, new [] { "R = 0, G = 0, B = 0", "R = 255, G = 255, B = 255" }));
				Assert.NotEmpty (colours);
			}
		}

		[Fact]
		public void EditorWithNoElementShowsTheCircuitNameAndNoItemsSelected ()
		{
			using (var a = new Launched ()) {
				var editor = new NoElementEditor ();
				var text = All (editor.View).OfType<UILabel> ().Select (l => l.Text).First (t => t != null);
				// An editor with no element shows the circuit's file name without its extension, a
				// line break, then "No items selected".
				Assert.Equal (Path.GetFileNameWithoutExtension (a.App.Name) + "\nNo items selected", text);
			}
		}
	}
}
