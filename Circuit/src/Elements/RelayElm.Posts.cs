using System;
using System.Collections.Generic;
using CrossGraphics;

namespace Circuit.Elements
{
  /// <summary>
  /// The relay's dump, posts and drawing: the coil runs from post 0 to post 1 (point1 to point2), the
  /// common (post 2) and the contacts stand beside it.
  /// </summary>
  public partial class RelayElm
  {
    public RelayElm()
    {
      _numSwitches = 1;
      _onResistance = 0.05;
      _offResistance = 1e6;
      _nominalVoltage = 5;
      _coilResistance = 100;
      _coilInductance = 200;
      SetOnCurrent();
    }

    public RelayElm(CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base(sim, xa, ya, xb, yb, f)
    {
      _numSwitches = Math.Max(1, Math.Min(MaxSwitches, st.nextTokenInt()));
      _onResistance = st.nextTokenDouble();
      _offResistance = st.nextTokenDouble();
      _nominalVoltage = st.nextTokenDouble();
      _coilResistance = st.nextTokenDouble();
      _coilInductance = st.nextTokenDouble();
      SetOnCurrent();
      allocNodes();
    }

    protected override IEnumerable<object> DumpValues()
    {
      yield return _numSwitches;
      yield return _onResistance;
      yield return _offResistance;
      yield return _nominalVoltage;
      yield return _coilResistance;
      yield return _coilInductance;
    }

    public override int getPostCount() => 3 + (1 + (IsDT ? 1 : 0)) * NumSwitches;

    public override bool nonLinear() => true;

    /// <summary>
    /// The coil's posts are joined to each other, the switch posts to each other, but not the coil to the switches.
    /// </summary>
    public override bool getConnection(int n1, int n2) => (n1 < 2) == (n2 < 2);

    public override double? getCurrent() => _coilCurrent;

    public override CircuitPoint GetPost(int n) => n < 2 ? (n == 0 ? point1 : point2) : _postPoints[n - 2] ?? point1;

    /// <summary>
    /// The coil's current at OnVoltageP of its nominal voltage: above it the relay is energized.
    /// </summary>
    void SetOnCurrent()
    {
      _onCurrent = OnVoltageP * _nominalVoltage / _coilResistance;
    }

    /// <summary>
    /// Common and contacts in a row beside the coil, 32 pixels away (the other side when flipped),
    /// 16 pixels apart.
    /// </summary>
    void UpdateContactPoints()
    {
      int side = IsFlipped ? -32 : 32;
      _postPoints[0] = InterpPoint(point1, point2, 0, side);
      for (int i = 1; i != getPostCount() - 2 && i < MaxSwitches; i++)
      {
        _postPoints[i] = InterpPoint(point1, point2, dn == 0 ? 0 : 16.0 * (i + 1) / dn, side);
        _basePoints[i] = InterpPoint(point1, point2, dn == 0 ? 0 : 16.0 * (i + 1) / dn, side / 2);
      }
      _basePoints[0] = InterpPoint(point1, point2, 0, side / 2);
      _plusPoint = InterpPoint(point1, point2, 0.5, side / 4);
      setBbox(point1, point2, Math.Abs(side));
    }

    protected override void draw(IGraphics g)
    {
      drawCoil(g, point1, point2, point1, point2, volts[0], volts[1], 0.1, 0.1);
      var c = _energized ? Color.Red : Color.Gray;
      for (int i = 0; i != getPostCount() - 2 && i < MaxSwitches; i++)
      {
        if (_basePoints[i] != null)
          g.DrawLine(c, _postPoints[i].X, _postPoints[i].Y, _basePoints[i].X, _basePoints[i].Y);
      }
      drawPosts(g);
    }
  }
}
