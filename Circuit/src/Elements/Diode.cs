using System;

namespace Circuit.Elements
{
	/// <summary>
	/// Diode model: I = Is (exp (Vd / Vt) - 1), with Is chosen so that fwdrop gives 1 A, and for a
	/// zener a reverse breakdown that carries 5 mA at the zener voltage. Each step the diode is
	/// stamped as its tangent (a conductance and a current source) at the present voltage.
	/// </summary>
	public class Diode
	{
		public const double defaultDropV = 0.8;

		const double vt = 0.025865;
		const double vdcoef = 1 / vt;
		const double gmin = 1e-12;
		const double zenerCurrent = 5e-3;

		double _leakage, _zoffset, _vcrit, _lastvoltdiff;
		double _current;

		public double Current {
			get { return _current; }
		}

		public void Setup (double fwdrop, double zvoltage)
		{
			_leakage = 1 / (Math.Exp (fwdrop * vdcoef) - 1);
			_vcrit = vt * Math.Log (vt / (Math.Sqrt (2) * _leakage));
			_zoffset = zvoltage == 0 ? 0 : zvoltage - Math.Log (zenerCurrent / _leakage) / vdcoef;
		}

		public void Reset ()
		{
			_lastvoltdiff = 0;
			_current = 0;
		}

		/// <summary>
		/// Limits the change of voltage from one iteration to the next, so the exponential does not overflow.
		/// </summary>
		double LimitStep (CirSim sim, double vnew, double vold)
		{
			if (vnew >= 0 || _zoffset == 0) {
				return LimitExp (sim, vnew, vold);
			}
			// The breakdown side, limited the same way on the mirrored voltage.
			return -(LimitExp (sim, -vnew - _zoffset, -vold - _zoffset) + _zoffset);
		}

		double LimitExp (CirSim sim, double vnew, double vold)
		{
			if (vnew > _vcrit && Math.Abs (vnew - vold) > 2 * vt) {
				sim.converged = false;
				if (vold <= 0) {
					return vt * Math.Log (vnew / vt);
				}
				double arg = 1 + (vnew - vold) / vt;
				return arg > 0 ? vold + vt * Math.Log (arg) : _vcrit;
			}
			return vnew;
		}

		public void DoStep (CirSim sim, int n0, int n1, double voltdiff)
		{
			if (Math.Abs (voltdiff - _lastvoltdiff) > 0.01) {
				sim.converged = false;
			}
			voltdiff = LimitStep (sim, voltdiff, _lastvoltdiff);
			_lastvoltdiff = voltdiff;

			double eval = Math.Exp (voltdiff * vdcoef);
			double geq = vdcoef * _leakage * eval + gmin;
			double i = (eval - 1) * _leakage;
			if (_zoffset != 0 && voltdiff < 0) {
				double zeval = Math.Exp ((-voltdiff - _zoffset) * vdcoef);
				geq += vdcoef * _leakage * zeval;
				i -= _leakage * zeval;
			}
			sim.stampConductance (n0, n1, geq);
			sim.stampCurrentSource (n0, n1, i - geq * voltdiff);
		}

		public double CalculateCurrent (double voltdiff)
		{
			_current = _leakage * (Math.Exp (voltdiff * vdcoef) - 1);
			if (_zoffset != 0 && voltdiff < 0) {
				_current -= _leakage * Math.Exp ((-voltdiff - _zoffset) * vdcoef);
			}
			return _current;
		}
	}
}
