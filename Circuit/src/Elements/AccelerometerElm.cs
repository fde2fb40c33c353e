/*
 * Chip element with three output pins, one per axis X, Y and Z, each driven as a voltage source
 * from node 0 whose value is the simulator's current acceleration on that axis times a per-g
 * scale. That scale is the only saved and editable value.
 */
using CrossGraphics;

namespace Circuit.Elements
{
  public class AccelerometerElm : ChipElm
  {
    double _peakAmplitude;
    /// <summary>
    /// Filled in place by the simulator on each step, in the same X, Y, Z order as the pins.
    /// </summary>
    double[] _accel = new double[] { 0, 0, 0 };

    public AccelerometerElm()
    {
      _peakAmplitude = 1;
      SetupPins();
    }

    public AccelerometerElm(CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base(sim, xa, ya, xb, yb, f)
    {
      _peakAmplitude = st.nextTokenDouble();
      SetupPins();
    }

    protected override System.Collections.Generic.IEnumerable<object> DumpValues()
    {
      yield return _peakAmplitude;
    }

    public override string DescriptionText => "accelerometer: outputs voltage proportional to acceleration";

    public override string WikipediaUrl => "Accelerometer";

    /// <summary>
    /// One output per axis on the right, in _names order.
    /// </summary>
    protected override void CreatePins()
    {
      sizeX = 2;
      sizeY = 3;
      pins = new Pin[_names.Length];
      for (int i = 0; i != _names.Length; i++)
        pins[i] = new Pin(i, SideE, _names[i]) { Output = true };
    }

    /// <summary>
    /// Each output gives _peakAmplitude volts per g along its axis, as the circuit's accelerometer reads.
    /// </summary>
    public override void doStep()
    {
      sim.GetAccel(_accel);
      for (int i = 0; i != pins.Length; i++)
        sim.UpdateVoltageSource(0, nodes[i], pins[i].VoltSource, _accel[i] * _peakAmplitude);
    }

    public override void getInfo(string[] arr)
    {
      arr[0] = "accelerometer";
      for (int i = 0; i != _names.Length; i++)
        arr[i + 1] = _names[i] + " = " + Utils.getVoltageText(volts[i]);
    }

    public override EditInfo getEditInfo(int n) => n == 0 ? new EditInfo("Output per g (V)", _peakAmplitude) : null;

    /// <summary>
    /// 0: the output voltage for 1 g.
    /// </summary>
    public override void setEditValue(int n, EditInfo ei)
    {
      if (n == 0)
        _peakAmplitude = ei.Value;
    }

    static string[] _names = new string[] { "X", "Y", "Z" };
  }
}
