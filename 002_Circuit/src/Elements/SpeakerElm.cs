using System;
using CrossGraphics;

namespace Circuit.Elements
{
	public class SpeakerElm : ResistorElm
	{
		AudioPlayer _player;
		double _peakAmplitude = 1.0;

		#region implemented abstract members of ResistorElm

		public override string DescriptionText {
			get {
				return "Speaker";
			}
		}

		public override string WikipediaUrl {
			get {
				return "Loudspeaker";
			}
		}

		public override bool IsPolarityReversible {
			get {
				return true;
			}
		}

		public override double MinSimBandwidth {
			get {
				// set an artificial minimum bandwidth based on the frequency
				// of the output.
				double freq = Math.Max (getCurrent ().GetValueOrDefault (), 500);
				// Currents below 500 are raised to 500, which gives 22. A current of 2000 gives
				// 88.
				double minBW = (freq / 1000) * 44;
				return minBW;
			}
		}

		public override bool NeedsAudioSimBandwidth {
			get {
				return true;
			}
		}

		#endregion		

		/// <summary>
		/// Only raises the shared bandwidth and never lowers it, so the widest request among
		/// speakers wins.
		/// </summary>
		public override void startIteration ()
		{
			circuitBase.NeededBandwidth = Math.Max (circuitBase.NeededBandwidth, MinSimBandwidth);
		}

		public override void delete ()
		{
			// Audio is stopped before base.delete runs.
			circuitBase.StopAudio (this);
			base.delete ();
		}

		public override void reset ()
		{
			// The player is released before the base reset runs.
			KillPlayer ();
			base.reset ();
		}

		void KillPlayer ()
		{
			if (_player != null) {
				_player.CleanUp ();
				// The field is cleared so that a second call does nothing.
				_player = null;
			}
		}

		#region implemented abstract members of ResistorElm

		CrossGraphics.Polygon _shape;

		public override void UpdatePoints ()
		{
		}

		protected override void draw (CrossGraphics.IGraphics g)
		{
		}

		public override void getInfo (string[] arr)
		{
		}

		public override void setEditValue (int n, EditInfo ei)
		{
		}

		#endregion
	}
}
