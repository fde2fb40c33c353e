using MonoTouch.AVFoundation;

namespace CircuitLib.Audio
{
	/// <summary>
	/// Plays the samples an element writes (a speaker) on the device's speaker; it is made through
	/// CirSim.NewAudioPlayer.
	/// </summary>
	public class AudioPlayer
	{
		/// <summary>
		/// The device plays at its own rate, so the element's is not kept.
		/// </summary>
		public AudioPlayer(int sampleRate)
		{
		}

		/// <summary>
		/// True once CleanUp has run; samples written after it are dropped.
		/// </summary>
		public bool IsCleanedUp { get; private set; }

		public void WriteSample(float sample)
		{
			if (!IsCleanedUp) {
				AVAudioOutputNode.Speaker.Play(sample);
			}
		}

		public void CleanUp()
		{
			IsCleanedUp = true;
		}
	}
}
