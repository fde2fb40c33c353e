// Plain stand-in for the iOS host's AVFoundation (MonoTouch.AVFoundation): the audio session keeps the category set.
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

		public string Category { get; private set; }

		public void SetCategory (NSString category)
		{
			Category = category;
		}
	}
}
