namespace Circuit.Elements
{
	/// <summary>
	/// An inductance with a resistance in series, as elements use it inside themselves (relay coil, motor
	/// winding). Each time step it is replaced by its companion model (backward Euler): a resistance
	/// R + L/dt between its nodes and a current source carrying the last step's current.
	/// </summary>
	public class Inductor
	{
		readonly CirSim _sim;
		readonly CircuitElm _owner;
		readonly double _inductance;
		double _resistance;
		double _compResistance;
		double _curSourceValue;
		int _n0, _n1;

		/// <summary>
		/// Current through the inductor, and the voltage across it (set by its owner before Guess).
		/// </summary>
		public double[] Current = new double[1];
		public double[] Voltage = new double[1];

		public Inductor(CirSim sim, CircuitElm owner, double inductance)
		{
			_sim = sim;
			_owner = owner;
			_inductance = inductance;
		}

		/// <summary>
		/// The series resistance and the current it starts with.
		/// </summary>
		public void Setup(double resistance, double current)
		{
			_resistance = resistance;
			Current[0] = current;
		}

		public void Reset()
		{
			Current[0] = 0;
			Voltage[0] = 0;
			_curSourceValue = 0;
		}

		public void Stamp(int n0, int n1)
		{
			_n0 = n0;
			_n1 = n1;
			_compResistance = _resistance + _inductance / _sim.timeStep;
			_sim.stampResistor(n0, n1, _compResistance);
			_sim.stampRightSide(n0);
			_sim.stampRightSide(n1);
		}

		/// <summary>
		/// At the start of a time step: the current the step before ended with (or the one Setup gave)
		/// goes to the current source.
		/// </summary>
		public void StartIteration()
		{
			_curSourceValue = _compResistance == 0 ? 0 : Current[0] * (_inductance / _sim.timeStep) / _compResistance;
		}

		/// <summary>
		/// The current that voltdiff across the inductor gives in this time step.
		/// </summary>
		public double CurrentFor(double voltdiff)
		{
			return _compResistance == 0 ? Current[0] : voltdiff / _compResistance + _curSourceValue;
		}

		/// <summary>
		/// Stamps the current source for this iteration and works out the current the voltage across it
		/// (Voltage[0]) gives. Returns true when the current is not a number, so the owner stamps nothing
		/// more this pass.
		/// </summary>
		public bool Guess(int iterations)
		{
			_sim.stampCurrentSource(_n0, _n1, _curSourceValue);
			double i = CurrentFor(Voltage[0]);
			if (double.IsNaN(i)) {
				return true;
			}
			Current[0] = i;
			return false;
		}
	}
}
