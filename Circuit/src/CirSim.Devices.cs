using System.Collections.Generic;
using CircuitLib.Audio;

namespace Circuit {
    /// <summary>
    /// The devices elements reach through the circuit: the accelerometer reading, the audio players of
    /// the speakers and the recorders of the microphones, all handed in by the app (or a test).
    /// </summary>
    public partial class CirSim {
        readonly Dictionary<CircuitElm, AudioPlayer> _audioPlayers = new Dictionary<CircuitElm, AudioPlayer>();

        /// <summary>
        /// Fills accel with the last acceleration (x, y, z, in g); without an accelerometer it is left as it is.
        /// </summary>
        internal void GetAccel(double[] accel) {
            _getCurrentAccel?.Invoke(accel);
        }

        /// <summary>
        /// A player for the element's samples, or null when the app gives none.
        /// </summary>
        internal AudioPlayer CreateAudioPlayer(CircuitElm ce, int sampleRate) {
            var player = _newAudioPlayer?.Invoke(sampleRate);
            if (player != null) {
                _audioPlayers[ce] = player;
            }
            return player;
        }

        internal IAudioRecorder CreateAudioRecorder(int sampleRate) {
            return _newAudioRecorder?.Invoke(sampleRate);
        }

        /// <summary>
        /// Stops and lets go of the player the element plays through.
        /// </summary>
        public void StopAudio(CircuitElm ce) {
            AudioPlayer player;
            if (_audioPlayers.TryGetValue(ce, out player)) {
                player.CleanUp();
                _audioPlayers.Remove(ce);
            }
        }
    }
}
