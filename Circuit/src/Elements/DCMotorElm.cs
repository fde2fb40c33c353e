using CrossGraphics;

namespace Circuit.Elements
{
  public class DCMotorElm : CircuitElm
  {
    // from Fundamentals of Electric Drives, by G.K. Dubey, 2nd edition

    // These properties are safe to adjust durring simulation, they just
    // change the model parameters
    double _nominalVoltage = 12;
    double _freeRunningRPM = 4850;
    double _freeRunningCurrent = 0.251; //Amps
    double _stallTorqueOzIn = 3.84; //Ounce-inch
    double _stallCurrent = 2.64; //Amps
    double _inductance = 10e-3; //Henry
    double _inertia = 15.2e-7;
    double _kphi; //V/(rad/s)

    double _resistance;

    // These parameters are modified by the simulation
    double _freeRunningVel; //rad/sec
    Inductor _ind;
    double _torque;
    double _angularVel;
    double _angularFriction;

    CircuitPoint _center, _top, _bottom;
    double _lastDrawAngle;
    long _lastDrawTime;

    public DCMotorElm()
    {
      CalculateModelParams();
    }

    public DCMotorElm(CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base(sim, xa, ya, xb, yb, f)
    {
      _nominalVoltage = st.nextTokenDouble();
      _freeRunningRPM = st.nextTokenDouble();
      _freeRunningCurrent = st.nextTokenDouble();
      _stallTorqueOzIn = st.nextTokenDouble();
      _stallCurrent = st.nextTokenDouble();
      _inductance = st.nextTokenDouble();
      _inertia = st.nextTokenDouble();
      CalculateModelParams();
    }

    protected override System.Collections.Generic.IEnumerable<object> DumpValues()
    {
      yield return _nominalVoltage;
      yield return _freeRunningRPM;
      yield return _freeRunningCurrent;
      yield return _stallTorqueOzIn;
      yield return _stallCurrent;
      yield return _inductance;
      yield return _inertia;
    }

    /// <summary>
    /// The winding (inductance with R) runs from post 0 to internal node 2; the back emf is a voltage
    /// source from node 2 to post 1.
    /// </summary>
    public override int getInternalNodeCount() => 1;

    public override int getVoltageSourceCount() => 1;

    public override double? getCurrent() => _ind == null ? 0 : _ind.Current[0];

    public override string DescriptionText => "dc motor: motor driven by rotating magnetic field";

    public override string WikipediaUrl => "Brush_%28electric%29#DC_motors";

    /// <summary>
    /// With the defaults: free-running speed 4850 rpm is about 507.9 rad/s, R = 12 / (2.64 - 0.251)
    /// is about 5.02 ohms, and kphi = (12 - 0.251 * 5.02) / 507.9 is about 0.0211. Stall current
    /// must exceed free-running current, or R divides by zero or turns negative.
    /// </summary>
    void CalculateModelParams()
    {
      // Note: This long calculation is only done on each setEditValue
      // so that it is not done at each simulation step.  Don't optimize by moving calculations into step()
      _freeRunningVel = _freeRunningRPM * 2 * pi / 60;

      // kphi * freeRunningVel - freeRunningCurrent * R = volts
      // kphi * stallTorque / kphi - freeRunningCurrent * R kpi = volts
      // R(stallCurrent - freeRuningCurrent) = volts
      _resistance = (_nominalVoltage) / (_stallCurrent - _freeRunningCurrent);
      // kphi * freeRunningVel - freeRunningCurrent * R = volts
      _kphi = (_nominalVoltage - _freeRunningCurrent * _resistance) / _freeRunningVel;

      // At free-running speed all the torque of the free-running current goes to friction:
      // kphi * freeRunningCurrent = DRAG * freeRunningVel
      _angularFriction = _kphi * _freeRunningCurrent / _freeRunningVel;
    }

    public override void reset()
    {
      _ind?.Reset();
      _torque = _angularVel = 0;
    }

    void SimulateMechanics()
    {
      // Cm dw/dt = Torque Applied - Torque Load
      _torque = _ind.Current[0] * _kphi
                - _angularFriction * _angularVel;

      // Forward Euler step: change = torque * dt / inertia; without a sim dt is 0 and the speed
      // holds.
      var da = _torque * (sim?.timeStep ?? 0) / _inertia;
      _angularVel += da;
    }

    public override void calculateCurrent()
    {
      // Current is the winding's: the voltage across it through its inductance and R.
      current = _ind.Current[0] = _ind.CurrentFor(volts[0] - volts[2]);
    }

    public override void stamp()
    {
      // A new inductor on every stamp, starting from the winding's current; R lives in the inductor,
      // while the back emf is stamped as a voltage source in doStep.
      var last = _ind?.Current[0] ?? 0;
      _ind = new Inductor(sim, this, _inductance);
      _ind.Setup(_resistance, last); // internal resistance is contained in back emf
      _ind.Stamp(nodes[0], nodes[2]);
      sim.stampVoltageSource(nodes[1], nodes[2], voltSource);
    }

    public override void doStep()
    {
      _ind.Voltage[0] = volts[0] - volts[2];
      // When Guess(1) returns true, mechanics and source stamping are skipped for this pass.
      if (_ind.Guess(1))
        return;
      SimulateMechanics();
      //Load better reject the power, or induce a breaking torque.
      sim.UpdateVoltageSource(nodes[1], nodes[2], voltSource, (_kphi * _angularVel));
      sim.stampRightSide(nodes[0]);
      sim.stampRightSide(nodes[1]);
    }

    public override void startIteration()
    {
      _ind.StartIteration();
    }

    public override void UpdatePoints()
    {
      base.UpdatePoints();
      _center = Interpolate(0.5);
      setTerminalLength();
      const double shaftDistance = 3.0 / 16;
      const double spinnyDistance = 9.0 / 32;
      _top = Interpolate(0.5 + shaftDistance / dn + spinnyDistance);
      _bottom = Interpolate(0.5 + shaftDistance / dn - spinnyDistance);
    }

    protected override void draw(IGraphics g)
    {
      // The drawn angle is recomputed only when the clock moved since the last draw.
      if (_lastDrawTime != g.Timer)
      {
        _lastDrawAngle = _angularVel * g.Timer * 360 / 1000;
        _lastDrawTime = g.Timer;
      }

      const double terminalMarks = 3.0 / 32;
      drawLead(g, 0, point1, _bottom);
      drawLead(g, 1, point2, _top);
      drawSpinny(g, 3.0 / 8, _lastDrawAngle, true);
      setPowerColor(false);
      setVoltageColor(g, volts[0]);
      drawThickLine(g, _top, _bottom, 3);
      setVoltageColor(g, volts[1]);
      drawCoil(g, _bottom, _top, _center, _center, volts[0], volts[1], terminalMarks, terminalMarks);

      setBbox(point1, point2, dn/2);
      updateDotCount();
      drawDots(g, point1, _bottom, _curcount);
      drawDots(g, _bottom, _center, _curcount);
      drawDots(g, _center, _top, _curcount);
      drawDots(g, _top, point2, _curcount);
      drawPosts(g);
    }

    public override void getInfo(string[] arr)
    {
      arr[0] = "DC motor";
      getBasicInfo(arr);
      arr[3] = "speed = " + Utils.getUnitText(_angularVel * 60 / (2 * pi), "rpm");
      arr[4] = "torque = " + Utils.getUnitText(_torque, "N·m");
      arr[5] = "back emf = " + Utils.getVoltageText(_kphi * _angularVel);
    }

    static readonly string[] _editNames = { "Nominal Voltage (V)", "Free-Running Speed (rpm)", "Free-Running Current (A)", "Stall Torque (oz-in)", "Stall Current (A)", "Inductance (H)", "Inertia (kg·m²)" };

    public override EditInfo getEditInfo(int n)
    {
      double[] values = { _nominalVoltage, _freeRunningRPM, _freeRunningCurrent, _stallTorqueOzIn, _stallCurrent, _inductance, _inertia };
      return n < values.Length ? new EditInfo(_editNames[n], values[n]) : null;
    }

    /// <summary>
    /// 0: nominal voltage, 1: free-running rpm, 2: free-running current, 3: stall torque (oz-in),
    /// 4: stall current, 5: inductance, 6: inertia; the model is worked out again after each.
    /// </summary>
    public override void setEditValue(int n, EditInfo ei)
    {
      if (ei.Value <= 0)
        return;
      switch (n)
      {
        case 0: _nominalVoltage = ei.Value; break;
        case 1: _freeRunningRPM = ei.Value; break;
        case 2: _freeRunningCurrent = ei.Value; break;
        case 3: _stallTorqueOzIn = ei.Value; break;
        case 4: _stallCurrent = ei.Value; break;
        case 5: _inductance = ei.Value; break;
        case 6: _inertia = ei.Value; break;
      }
      CalculateModelParams();
    }
  }
}
