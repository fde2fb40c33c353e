using System.Collections.Generic;

namespace Circuit.Elements.Input
{
	/// <summary>
	/// Holds the samples a recorder delivered until the simulation reaches them: blocks come in on the
	/// recorder's thread, and Read gives the sample due at a simulated time.
	/// </summary>
	public class AudioInput
	{
		readonly Queue<float> _samples = new Queue<float>();
		readonly int _sampleRate;
		long _read;
		float _last;

		public AudioInput(int sampleRate)
		{
			_sampleRate = sampleRate;
		}

		public void Write(float[] block)
		{
			lock (_samples) {
				foreach (var s in block) {
					_samples.Enqueue(s);
				}
			}
		}

		/// <summary>
		/// The sample due at time t (seconds); the last one holds while no newer sample has come.
		/// </summary>
		public float Read(double t)
		{
			lock (_samples) {
				while (_read <= t * _sampleRate && _samples.Count > 0) {
					_last = _samples.Dequeue();
					_read++;
				}
			}
			return _last;
		}
	}
}
