using System;
using CrossGraphics;
using System.Collections.Generic;

namespace Circuit.Elements
{
  public class IC78xxElm : ChipElm
  {
    IC _ic;

    /// <summary>
    /// Keyed by part number; Voltage is the fixed regulated output. "7812a" carries the same values
    /// as "7812".
    /// </summary>
    static Dictionary<string, IC> _icTypes = new Dictionary<string, IC>()
    {
        { "7805", new IC("LM78x5", 5) }, 
        { "7806", new IC("LM78x6", 6) }, 
        { "7808", new IC("LM78x8", 8) }, 
        { "7809", new IC("LM78x9", 9) }, 
        { "7810", new IC("LM78x10", 10) }, 
        { "7812", new IC("LM78x12", 12) }, 
        { "7812a", new IC("LM78x12", 12) }, 
        { "7815", new IC("LM78x15", 15) }, 
        { "7818", new IC("LM78x18", 18) }, 
        { "7824", new IC("LM78x24", 24) }, 
    };

    /// <summary>
    /// Below this much headroom over the output the regulator drops out and the output follows the input.
    /// </summary>
    const double Dropout = 2;

    public IC78xxElm()
    {
      Name = "7805";
    }

    public IC78xxElm(CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base(sim, xa, ya, xb, yb, f)
    {
      Name = st.nextToken();
    }

    protected override IEnumerable<object> DumpValues()
    {
      yield return _name;
    }

    /// <summary>
    /// An unknown part number keeps the regulator it had (a 7805 at first).
    /// </summary>
    protected override void OnNameChanged()
    {
      IC ic;
      if (_name != null && _icTypes.TryGetValue(_name.ToLowerInvariant(), out ic))
        _ic = ic;
      _ic = _ic ?? _icTypes["7805"];
      LabelText = _ic.Name;
    }

    public override string DescriptionText => "voltage regulator";
    public override string WikipediaUrl => "Linear_regulator";

    /// <summary>
    /// IN on the left, GND below, OUT on the right (a voltage source).
    /// </summary>
    protected override void CreatePins()
    {
      sizeX = 3;
      sizeY = 1;
      pins = new Pin[] {
        new Pin(0, SideW, "IN") { Input = true },
        new Pin(1, SideS, "GND") { IsPower = true },
        new Pin(0, SideE, "OUT") { Output = true },
      };
    }

    /// <summary>
    /// OUT is held at the part's voltage over GND, or Dropout below IN when IN is too low; IN gives
    /// the current OUT delivers back to GND.
    /// </summary>
    public override void doStep()
    {
      double vout = Math.Max(0, Math.Min(_ic.Voltage, volts[0] - volts[1] - Dropout));
      sim.UpdateVoltageSource(0, nodes[2], pins[2].VoltSource, volts[1] + vout);
      sim.stampCurrentSource(nodes[0], nodes[1], Math.Abs(pins[2].Current));
    }

    protected override void draw(IGraphics g)
    {
      base.draw(g);
    }

    public override void getInfo(string[] arr)
    {
      arr[0] = "regulator " + _ic.Name;
      arr[1] = "Vin = " + Utils.getVoltageText(volts[0] - volts[1]);
      arr[2] = "Vout = " + Utils.getVoltageText(volts[2] - volts[1]);
      arr[3] = "Iout = " + Utils.getCurrentText(pins[2].Current);
    }

    public override EditInfo getEditInfo(int n) => n == 0 ? new EditInfo("Part Number (78xx)", 7800 + _ic.Voltage) : null;

    /// <summary>
    /// 0: the part number, 7805 to 7824; a number not in the table is ignored.
    /// </summary>
    public override void setEditValue(int n, EditInfo ei)
    {
      var key = ((int)ei.Value).ToString(System.Globalization.CultureInfo.InvariantCulture);
      if (n == 0 && _icTypes.ContainsKey(key))
        Name = key;
    }

    /// <summary>
    /// Name and output voltage for one regulator type.
    /// </summary>
    class IC
    {
      public readonly string Name;
      public readonly double Voltage;

      public IC(string name, double volt)
      {
        Name = name;
        Voltage = volt;
      }
    }
  }
}
