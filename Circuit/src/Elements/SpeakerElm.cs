/*
 * A speaker modelled as a resistor (8 ohms when built without saved data) whose current is also
 * played as audio. Each startIteration does three things. It raises the circuit's needed
 * bandwidth, it creates a player on first use at a sample rate of 1/timeStep (a 5e-6 s step gives
 * 200000), and it writes one sample: the current divided by the full-scale current, clipped to
 * plus or minus 1. reset drops the player, so the next iteration builds one with the time step
 * then in force.
 */
using System;
using CircuitLib.Audio;
using CrossGraphics;

namespace Circuit.Elements
{
	public class SpeakerElm : ResistorElm
	{
		AudioPlayer _player;
		/// <summary>
		/// Current in amperes that plays at full scale. The loading constructor reads it after the
		/// base resistance, matching the order of DumpValues.
		/// </summary>
		double _peakAmplitude = 1.0;

		public SpeakerElm ()
		{
			r = 8;
		}

		public SpeakerElm (CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base (sim, xa, ya, xb, yb, f, st)
		{
			_peakAmplitude = st.nextTokenDouble ();
		}

		protected override System.Collections.Generic.IEnumerable<object> DumpValues ()
		{
			yield return r;
			yield return _peakAmplitude;
		}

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
				// The value used is the element's current, or 0 when it has none, floored at 500.
				// So anything up to 500 gives 500/1000*44 = 22.
				return (freq / 1000) * 44;
			}
		}

		public override bool NeedsAudioSimBandwidth {
			get {
				return true;
			}
		}

		#endregion		

		public override void startIteration ()
		{
			// Math.Max only ever raises the shared requirement, so the largest demand from any
			// element holds.
			circuitBase.NeededBandwidth = Math.Max (circuitBase.NeededBandwidth, MinSimBandwidth);
			// One sample per time step: the last step's current, full scale at _peakAmplitude.
			if (_player == null)
				_player = circuitBase.CreateAudioPlayer (this, (int)Math.Round (1 / circuitBase.timeStep));
			// For example, 0.3 A with a 0.2 A full scale gives 1.5, clipped to 1. The ?. skips the
			// write when no player was obtained.
			_player?.WriteSample ((float)Math.Max (-1, Math.Min (1, current / _peakAmplitude)));
		}

		public override void delete ()
		{
			circuitBase.StopAudio (this);
			base.delete ();
		}

		public override void reset ()
		{
			// With _player cleared, the next startIteration creates a new player.
			KillPlayer ();
			base.reset ();
		}

		void KillPlayer ()
		{
			if (_player != null) {
				_player.CleanUp ();
				_player = null;
			}
		}

		#region implemented abstract members of ResistorElm

		CrossGraphics.Polygon _shape;

		/// <summary>
		/// The cone: a trapezoid opening from the middle of the element to one side.
		/// </summary>
		public override void UpdatePoints ()
		{
			base.UpdatePoints ();
			// This replaces the leads of 32 set by ResistorElm.UpdatePoints with shorter ones.
			calcLeads (16);
			// With dn = 64, 8/64 is 0.125. The narrow edge runs from 0.375 to 0.625 along at
			// offset 4, and the wide edge from 0.25 to 0.75 at offset 16. Math.Max(dn, 1) keeps a
			// zero-length element from dividing by zero.
			_shape = new CrossGraphics.Polygon (
				InterpPoint (point1, point2, 0.5 - 8 / Math.Max (dn, 1), 4), InterpPoint (point1, point2, 0.5 + 8 / Math.Max (dn, 1), 4),
				InterpPoint (point1, point2, 0.5 + 16 / Math.Max (dn, 1), 16), InterpPoint (point1, point2, 0.5 - 16 / Math.Max (dn, 1), 16));
			setBbox (point1, point2, 16);
		}

		protected override void draw (CrossGraphics.IGraphics g)
		{
			var c = NeedsHighlight ? Color.Blue : Color.Gray;
			g.DrawLine (c, point1.X, point1.Y, lead1.X, lead1.Y);
			g.DrawLine (c, lead2.X, lead2.Y, point2.X, point2.Y);
			g.DrawLine (c, lead1.X, lead1.Y, lead2.X, lead2.Y);
			g.DrawPolygon (c, _shape);
			drawPosts (g);
		}

		public override void getInfo (string[] arr)
		{
			arr [0] = "speaker";
			getBasicInfo (arr);
			arr [3] = "R = " + Utils.getUnitText (r, CircuitElm.ohmString);
			arr [4] = "P = " + Utils.getUnitText (Power, "W");
			arr [5] = _player == null ? "no audio" : "playing";
		}

		public override EditInfo getEditInfo (int n)
		{
			if (n == 0)
				return new EditInfo ("Resistance (ohms)", r);
			return n == 1 ? new EditInfo ("Full-Scale Current (A)", _peakAmplitude) : null;
		}

		/// <summary>
		/// 0: resistance, 1: the current that plays at full scale (above zero).
		/// </summary>
		public override void setEditValue (int n, EditInfo ei)
		{
			// Zero or negative entries are ignored, and the previous value stays.
			if (n == 0 && ei.Value > 0)
				r = ei.Value;
			if (n == 1 && ei.Value > 0)
				_peakAmplitude = ei.Value;
		}

		#endregion
	}
}
