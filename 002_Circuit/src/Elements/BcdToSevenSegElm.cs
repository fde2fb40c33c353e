namespace Circuit.Elements
{
  public class BcdToSevenSegElm : ChipElm
  {
    bool[] _outs;
    /// <summary>
    /// A3 comes first, so the most significant bit is the first input pin.
    /// </summary>
    static string[] _inNames = { "A3", "A2", "A1", "A0", "store" };
    static string[] _outNames = { "a", "b", "c", "d", "e", "f", "g", "dp" };
    public override string DescriptionText => "bcd to seven segment decoder";
    public override string WikipediaUrl => "Seven-segment_display";

    /// <summary>
    /// Segment indices a through g into _outs, in _outNames order; dp is the entry after G.
    /// </summary>
    const int A = 0;
    const int B = 1;
    const int C = 2;
    const int D = 3;
    const int E = 4;
    const int F = 5;
    const int G = 6;

    protected override void CreatePins()
    {
    }

    protected override void execute()
    {
    }
  }
}
