// Plain stand-in for the iOS host's AVFoundation (MonoTouch.AVFoundation): the audio session, and the microphone
// input, which hands the samples the caller supplies (what the device hears) to whoever listens.
using System;
using MonoTouch.Foundation;

namespace MonoTouch.AVFoundation
{
	public class AVAudioSession : NSObject
	{
		static readonly AVAudioSession _shared = new AVAudioSession ();

		public static readonly NSString CategoryPlayAndRecord = new NSString ("AVAudioSessionCategoryPlayAndRecord");

		public static AVAudioSession SharedInstance ()
		{
			return _shared;
		}

		/// <summary>The stand-in plays and records whatever the category, so there is nothing to set.</summary>
		public void SetCategory (NSString category)
		{
		}
	}

	/// <summary>The device's microphone: Hear supplies samples (-1..1), which go to every Heard handler.</summary>
	public class AVAudioInputNode : NSObject
	{
		public static readonly AVAudioInputNode Microphone = new AVAudioInputNode ();

		public event Action<float[]> Heard;

		public void Hear (float[] samples)
		{
			var h = Heard;
			if (h != null)
				h (samples);
		}
	}
}
