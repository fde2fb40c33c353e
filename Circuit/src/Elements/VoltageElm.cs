/*
 * A two-terminal voltage source whose value comes from the WaveformElm base. stamp registers the
 * source between its nodes in one of three ways: at 0 V for a noise waveform during DC analysis,
 * at its present voltage for AM, and otherwise with no value given. Each doStep recomputes the
 * waveform and then updates the source value, using the update that also takes the nodes for AM.
 * DCSize reports 1 for DC and for square waves without FLAG_COS, else 0.
 */
using System;
using CrossGraphics;
using SimLib;

namespace Circuit.Elements
{
	public class VoltageElm : WaveformElm
	{
		const int FLAG_COS = 2;

		/// <summary>
		/// Radius of a source's circle, for laying out the side bar.
		/// </summary>
		public const int SeVoltageCircleRadius = circleSize;

		public VoltageElm ()
		{
		}

		public VoltageElm (CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base (sim, xa, ya, xb, yb, f, st)
		{
		}

		#region implemented abstract members of CircuitElm

		public override string DescriptionText {
			get {
				return Strings.SystemStrings["Voltage Source (2-terminal)"];
			}
		}

		public override string WikipediaUrl {
			get {
				return "Voltage_source";
			}
		}

		public override void reset ()
		{
			base.reset ();
		}

		public override void stamp ()
		{
			if (circuitBase.IsDCAnalysis && waveform == CircuitElm.WaveformType.Noise) {
				nodeMatrix.stampVoltageSource (nodes [0], nodes [1], voltSource, 0);
			} else if (waveform == CircuitElm.WaveformType.AM) {
				nodeMatrix.stampVoltageSource (nodes [0], nodes [1], voltSource, getVoltage ());
			} else {
				nodeMatrix.stampVoltageSource (nodes [0], nodes [1], voltSource);
			}
		}

		public override void doStep ()
		{
			// The waveform is computed before its voltage is handed to the matrix in either branch
			// below.
			ComputeWaveValue ();
			if (waveform == CircuitElm.WaveformType.AM) {
				nodeMatrix.UpdateVoltageSource (nodes [0], nodes [1], voltSource, getVoltage ());
			} else {
				nodeMatrix.UpdateVoltageSource (voltSource, getVoltage ());
			}
		}

		protected override int DCSize {
			get {
				// For example, Square with the FLAG_COS bit clear gives 1, Square with it set
				// gives 0, and Sine gives 0.
				if ((waveform == CircuitElm.WaveformType.Square
				     && ElementFlags.flagsi (flags, FLAG_COS) == 0)
				    || waveform == CircuitElm.WaveformType.DC) {
					return 1;
				}
				return 0;
			}
		}

		CircuitPoint _dependentPlusPoint;
		CircuitPoint _dependentMinusPoint;

		#region implemented abstract members of WaveformElm

		public override void UpdatePoints ()
		{
			base.UpdatePoints ();
			// The + and - marks of a dependent source, on either side of its circle.
			_dependentPlusPoint = InterpPoint (point1, point2, (dn / 2 + 10) / dn, 10);
			_dependentMinusPoint = InterpPoint (point1, point2, (dn / 2 - 10) / dn, 10);
		}

		#endregion

		protected override void DrawDependentInterior(IGraphics g) {
			g.DrawString("+", _dependentPlusPoint.X, _dependentPlusPoint.Y);
			g.DrawString("-", _dependentMinusPoint.X, _dependentMinusPoint.Y);
		}

		protected override void DrawDC(IGraphics g) {
			// The DC symbol is a thick line between the two mark positions set in UpdatePoints.
			DrawThickLine(g, _dependentPlusPoint, _dependentMinusPoint);
		}

		public override void getInfo (string[] arr)
		{
			base.getInfo (arr);
		}
		#endregion
	}
}
