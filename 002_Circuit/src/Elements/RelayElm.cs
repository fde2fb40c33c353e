using CrossGraphics;

namespace Circuit.Elements
{
  public partial class RelayElm : CircuitElm
  {

    /// <summary>
    /// Bit flags tested against _flags: invert, double throw, flip.
    /// </summary>
    const int FLAG_INVERT = 1;
    const int FLAG_DT = 2;
    const int FLAG_FLIP = 4;

    const int MaxSwitches = 16;
    const double OnVoltageP = 0.75; // fraction of coil voltage where we can assume nominal current
    const double MinimumResistance = 1e-3; // minimum on resistance
    int _numSwitches;
    double _onResistance, _offResistance;
    double _onCurrent;
    double _coilResistance, _coilCurrent, _nominalVoltage;
    bool _energized;

    // inductance of coil
    double _coilInductance;

    Inductor _ind;
    int _coilN;
    double[] _switchCurrents;
    System.Drawing.Rectangle _frameRect;

    CircuitPoint[] _postPoints = new CircuitPoint[MaxSwitches];
    CircuitPoint[] _basePoints = new CircuitPoint[MaxSwitches];
    CircuitPoint[] _onPoints = new CircuitPoint[MaxSwitches];
    CircuitPoint[] _offPoints = new CircuitPoint[MaxSwitches];
    CircuitPoint _plusPoint, _namePoint;
    bool _drawEnergized = false;

    public override string DescriptionText => "relay: can be SPST, SPDT, or DPDT";

    public override string WikipediaUrl => "Relay";

    public int NumSwitches { get => _numSwitches; private set => _numSwitches = value; }

    public double OnResistance { get => _onResistance; private set => _onResistance = value; }

    public double OffResistance { get => _offResistance; private set => _offResistance = value; }

    public double NominalVoltage { get => _nominalVoltage; private set => _nominalVoltage = value; }

    public double CoilResistance { get => _coilResistance; private set => _coilResistance = value; }

    public double CoilInductance { get => _coilInductance; private set => _coilInductance = value; }

    /// <summary>
    /// Single throw is simply the absence of the double-throw flag.
    /// </summary>
    public bool IsST => !IsDT;

    public bool IsDT => 0 != (_flags & FLAG_DT);

    public bool IsInverted => 0 != (_flags & FLAG_INVERT);

    public bool IsFlipped => 0 != (_flags & FLAG_FLIP);

    /// <summary>
    /// Clears coil state; the inductor comes from stamp, so stamp has to run first.
    /// </summary>
    public override void reset()
    {
      _coilCurrent = 0;
      _energized = false;
      _ind.Reset();
    }

    public override void stamp()
    {
      // _coilInductance is held in millihenries and scaled to henries here: 200 becomes 0.2.
      _ind = new Inductor(sim, this, _coilInductance*1e-3);
      _ind.Setup(_coilResistance, 0);

      stampIndVoltageSource(1, 0, _coilN, 0);
      for (int i = 0; i != NumSwitches; i++)
      {
        stampIndVoltageSource(2, 3 + (IsDT ? i : 0), 3 + NumSwitches + i, 0);
      }

      stampPins();
    }

    void stampPins()
    {
      // Three pins plus one node per switch, or two with double throw: 2 double-throw switches
      // give 7.
      var pinCount = 3 + (1 + (IsDT ? 1 : 0)) * NumSwitches;
      for (int i = 0; i != pinCount; i++)
      {
        // Every pin is marked nonlinear, since doStep stamps the switch resistances again on each
        // step.
        sim.stampNonLinear(nodes[i]);
      }
    }

    public override void startIteration()
    {
      _ind.StartIteration(volts[0] - volts[1]);
    }

    public override void doStep()
    {
      _ind.Voltage[0] = -voltsDiff[0] + volts[0] - volts[1];
      // When the coil inductor asks for another guess, the switches are not stamped this pass.
      if (_ind.Guess(1)) return;

      for (int i = 0; i != NumSwitches; i++)
      {
        var src = 2 + (IsDT ? i : 0);
        // Resistance follows _energized: the on value when energized, otherwise the off value.
        stampResistor(nodes[src], nodes[3 + NumSwitches + i], _energized ? _onResistance : _offResistance);
      }
    }

    public override void UpdatePoints()
    {
      base.UpdatePoints();
      // On current is refreshed on every geometry update.
      SetOnCurrent();
    }

    public override void getInfo(string[] arr)
    {
    }

    public override void setEditValue(int n, EditInfo ei)
    {
    }
  }
}
