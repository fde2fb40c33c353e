using System;
using System.IO;
using CircuitLib.Audio;

using MonoTouch.AVFoundation;
using MonoTouch.Foundation;
using MonoTouch.UIKit;

namespace Circuit.Touch
{
	public partial class App
	{
		/// <summary>
		/// The file name of the open circuit.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The folder the open circuit is kept in.
		/// </summary>
		public string BaseDir { get; private set; }

		public CircuitView CircuitView { get; private set; }

		/// <summary>
		/// The open circuit's entry in the Repo.
		/// </summary>
		public CircuitFile File { get; private set; }

		UIView _statusBarOverlay;

		/// <summary>
		/// Opens the circuit the app was handed (a dump file, as iOS hands a document to an app), or a new one,
		/// shows it on the main screen and starts simulating it.
		/// </summary>
		public override bool FinishedLaunching (UIApplication app, NSDictionary options)
		{
			Inst = this;
			UserInterfaceIdiom = UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone ? UserInterfaceIdiom.Phone : UserInterfaceIdiom.Pad;
			Repo = new Repo (true);

			var url = options == null ? null : options [UIApplication.LaunchOptionsUrlKey] as NSUrl;
			var newFile = url == null;
			var circuit = new CirSim ();
			// What reading the dump reports is shown once the main screen listens.
			var dumpErrors = new System.Collections.Generic.List<Circuit.ErrorEventArgs> ();
			EventHandler<Circuit.ErrorEventArgs> keepError = (sender, e) => dumpErrors.Add (e);
			circuit.Error += keepError;
			if (newFile) {
				Name = "Untitled.txt";
				BaseDir = Environment.GetFolderPath (Environment.SpecialFolder.MyDocuments);
			} else {
				Name = Path.GetFileName (url.Path);
				BaseDir = Path.GetDirectoryName (Path.GetFullPath (url.Path));
				circuit.ReadDump (System.IO.File.ReadAllText (url.Path), false);
			}
			circuit.Error -= keepError;
			File = new CircuitFile {
				Id = Guid.NewGuid ().ToString (),
				Name = Path.GetFileNameWithoutExtension (Name),
				Folder = BaseDir,
				CreatedTime = DateTime.UtcNow,
				ModifiedTime = DateTime.UtcNow,
			};
			Repo.Add (File);
			circuit.Repository = new CircuitRepo (Repo, File);
			// The circuit as opened is the first undo state; each change after it is saved as a revision.
			circuit.setCircuitUndoMark ();
			circuit.GetCurrentAccel = GetCurrentAccel;
			circuit.NewAudioPlayer = rate => new AudioPlayer (rate);
			circuit.NewAudioRecorder = rate => {
				EnableMicrophone ();
				return new MicrophoneRecorder (rate);
			};
			DefaultCircuit = circuit;

			Window = new UIWindow (UIScreen.MainScreen.Bounds);
			CircuitView = new CircuitView (Window.Bounds);
			Window.RootViewController = new SimpleContentViewController (CircuitView) { Title = Name, Dock = CircuitView };
			CircuitView.Initialize (circuit, newFile);
			CircuitView.Start ();
			foreach (var e in dumpErrors)
				circuit.ReportError (e.Message, e.Element);
			Window.MakeKeyAndVisible ();
			return true;
		}

		public override void WillTerminate (UIApplication application)
		{
			if (CircuitView == null)
				return;
			CircuitView.Stop ();
			CircuitView.EndUpdates ();
			CircuitView.OnClosed ();
			Console.WriteLine ("{0}: simulated {1:0.######} s", Name, DefaultCircuit.SimTime);
		}

		/// <summary>
		/// Shows a view over the status bar, such as a hint, until HideStatusBarOverlay.
		/// </summary>
		public void ShowStatusBarOverlay (UIView view)
		{
			HideStatusBarOverlay ();
			_statusBarOverlay = view;
			view.Frame = new System.Drawing.RectangleF (0, 0, Window.Bounds.Width, 20);
			Window.AddSubview (view);
		}

		public void HideStatusBarOverlay ()
		{
			if (_statusBarOverlay != null) {
				_statusBarOverlay.RemoveFromSuperview ();
				_statusBarOverlay = null;
			}
		}
	}

	/// <summary>
	/// Records the device's microphone: what it hears goes to WriteSamples.
	/// </summary>
	public class MicrophoneRecorder : IAudioRecorder
	{
		public MicrophoneRecorder (int sampleRate)
		{
			SampleRate = sampleRate;
			AVAudioInputNode.Microphone.Heard += Hear;
		}

		public int SampleRate { get; private set; }
		public Action<float[]> WriteSamples { get; set; }

		void Hear (float[] samples)
		{
			var w = WriteSamples;
			if (w != null)
				w (samples);
		}

		public void Dispose ()
		{
			AVAudioInputNode.Microphone.Heard -= Hear;
		}
	}
}
