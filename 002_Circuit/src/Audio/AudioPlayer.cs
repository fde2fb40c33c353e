using System.Collections;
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
			Samples = new SampleView(_samples);
		}

		public int SampleRate { get; private set; }

		/// <summary>
		/// True once CleanUp has run; samples written after it are dropped.
		/// </summary>
		public bool IsCleanedUp { get; private set; }

		/// <summary>
		/// The samples written so far, growing while the simulation (on its own thread) writes more.
		/// </summary>
		public IReadOnlyList<float> Samples { get; private set; }

		public void WriteSample(float sample)
		{
			lock (_samples) {
				if (!IsCleanedUp) {
					_samples.Add(sample);
				}
			}
		}

		public void CleanUp()
		{
			IsCleanedUp = true;
		}

		/// <summary>
		/// Reads the samples under the writer's lock; enumerating reads a copy.
		/// </summary>
		class SampleView : IReadOnlyList<float>
		{
			readonly List<float> _list;

			public SampleView(List<float> list)
			{
				_list = list;
			}

			public float this[int index] { get { lock (_list) { return _list[index]; } } }

			public int Count { get { lock (_list) { return _list.Count; } } }

			public IEnumerator<float> GetEnumerator()
			{
				lock (_list) {
					return new List<float>(_list).GetEnumerator();
				}
			}

			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		}
	}
}
