using System.Collections.Generic;

namespace CircuitLib.Audio
{
	/// <summary>
	/// Plays the samples an element writes (a speaker). This player keeps every sample written, so the
	/// app or a test can read them back; it is made through CirSim.NewAudioPlayer.
	/// </summary>
	public class AudioPlayer
	{
		readonly List<float> _samples = new List<float>();

		public AudioPlayer(int sampleRate)
		{
			SampleRate = sampleRate;
		}

		public int SampleRate { get; private set; }

		/// <summary>
		/// True once CleanUp has run; samples written after it are dropped.
		/// </summary>
		public bool IsCleanedUp { get; private set; }

		public IReadOnlyList<float> Samples => _samples;

		public void WriteSample(float sample)
		{
			if (!IsCleanedUp) {
				_samples.Add(sample);
			}
		}

		public void CleanUp()
		{
			IsCleanedUp = true;
		}
	}
}
