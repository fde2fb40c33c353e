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

    public override string DescriptionText => "voltage regulator";
    public override string WikipediaUrl => "Linear_regulator";

    protected override void CreatePins()
    {
    }

    public override void doStep()
    {
    }

    protected override void draw(IGraphics g)
    {
    }

    public override void setEditValue(int n, EditInfo ei)
    {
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
      }
    }
  }
}
