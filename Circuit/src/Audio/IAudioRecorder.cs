using System;

namespace CircuitLib.Audio
{
	/// <summary>
	/// A source of recorded samples (a microphone), made through CirSim.NewAudioRecorder. It hands each
	/// block of samples, in -1..1, to WriteSamples.
	/// </summary>
	public interface IAudioRecorder : IDisposable
	{
		int SampleRate { get; }

		Action<float[]> WriteSamples { get; set; }
	}
}
