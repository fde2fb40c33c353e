using System;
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
    /// Clears coil state; the inductor comes from stamp, so before the first stamp there is none to clear.
    /// </summary>
    public override void reset()
    {
      _coilCurrent = 0;
      _energized = false;
      _ind?.Reset();
    }

    public override void stamp()
    {
      // _coilInductance is held in millihenries and scaled to henries here: 200 becomes 0.2.
      _ind = new Inductor(sim, this, _coilInductance*1e-3);
      _ind.Setup(_coilResistance, _coilCurrent);

      _ind.Stamp(nodes[0], nodes[1]);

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
      _ind.StartIteration();
      _coilCurrent = _ind.Current[0];
      // Energized once the coil carries the current it takes at OnVoltageP of its nominal voltage.
      _energized = Math.Abs(_coilCurrent) >= _onCurrent;
    }

    public override void doStep()
    {
      _ind.Voltage[0] = volts[0] - volts[1];
      // When the coil inductor asks for another guess, the switches are not stamped this pass.
      if (_ind.Guess(1)) return;

      for (int i = 0; i != NumSwitches; i++)
      {
        // Post 2 is the common; a switch's make contact is post 3 + i (single throw) or 3 + NumSwitches + i
        // (double throw, whose break contact is 3 + i). Inverting swaps the two states.
        var closed = _energized != IsInverted;
        // Resistance follows _energized: the on value when energized, otherwise the off value.
        sim.stampResistor(nodes[2], nodes[3 + (IsDT ? NumSwitches : 0) + i], closed ? _onResistance : _offResistance);
        if (IsDT)
          sim.stampResistor(nodes[2], nodes[3 + i], closed ? _offResistance : _onResistance);
      }
    }

    public override void UpdatePoints()
    {
      base.UpdatePoints();
      // On current is refreshed on every geometry update.
      SetOnCurrent();
      UpdateContactPoints();
    }

    public override void getInfo(string[] arr)
    {
      arr[0] = IsDT ? "relay (double throw)" : "relay";
      arr[1] = "coil I = " + Utils.getCurrentText(_coilCurrent);
      arr[2] = "coil Vd = " + Utils.getVoltageText(volts[0] - volts[1]);
      arr[3] = _energized ? "energized" : "not energized";
      arr[4] = "R on = " + Utils.getUnitText(_onResistance, CircuitElm.ohmString);
    }

    static readonly string[] _editNames = { "Nominal Voltage (V)", "Coil Resistance (ohms)", "Coil Inductance (mH)", "On Resistance (ohms)", "Off Resistance (ohms)" };

    public override EditInfo getEditInfo(int n)
    {
      double[] values = { _nominalVoltage, _coilResistance, _coilInductance, _onResistance, _offResistance };
      return n < values.Length ? new EditInfo(_editNames[n], values[n]) : null;
    }

    /// <summary>
    /// 0: nominal voltage, 1: coil resistance, 2: coil inductance (mH), 3: on resistance (at least
    /// MinimumResistance), 4: off resistance.
    /// </summary>
    public override void setEditValue(int n, EditInfo ei)
    {
      if (ei.Value <= 0)
        return;
      if (n == 0) _nominalVoltage = ei.Value;
      if (n == 1) _coilResistance = ei.Value;
      if (n == 2) _coilInductance = ei.Value;
      if (n == 3) _onResistance = Math.Max(MinimumResistance, ei.Value);
      if (n == 4) _offResistance = ei.Value;
      SetOnCurrent();
    }
  }
}
