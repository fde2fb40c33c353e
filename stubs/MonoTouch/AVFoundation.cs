// Plain stand-in for the iOS host's AVFoundation (MonoTouch.AVFoundation): the audio session, the microphone
// input, which hands the samples the caller supplies (what the device hears) to whoever listens, and the speaker,
// which keeps the samples played so they can be read back.
using System;
using System.Collections.Generic;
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

	/// <summary>The device's speaker: it keeps every sample (-1..1) played on it.</summary>
	public class AVAudioOutputNode : NSObject
	{
		public static readonly AVAudioOutputNode Speaker = new AVAudioOutputNode ();

		readonly List<float> _played = new List<float> ();

		public void Play (float sample)
		{
			lock (_played)
				_played.Add (sample);
		}

		/// <summary>A copy of the samples played so far.</summary>
		public float[] Played {
			get { lock (_played) return _played.ToArray (); }
		}
	}
}
