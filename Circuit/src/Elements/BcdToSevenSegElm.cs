/*
 * Chip element that decodes a four-bit input, A3 the most significant, into seven segment outputs
 * and a decimal point; while the store input is high it keeps driving the last decoded pattern.
 * Pins are the five inputs followed by the eight outputs, so output s sits at pin 5 + s.
 */
namespace Circuit.Elements
{
  public class BcdToSevenSegElm : ChipElm
  {
    /// <summary>
    /// Kept between calls; this is what store holds.
    /// </summary>
    bool[] _outs = new bool[8];
    static string[] _inNames = { "A3", "A2", "A1", "A0", "store" };
    static string[] _outNames = { "a", "b", "c", "d", "e", "f", "g", "dp" };
    public override string DescriptionText => "bcd to seven segment decoder";
    public override string WikipediaUrl => "Seven-segment_display";

    /// <summary>
    /// Index into _outs for segments a to g, matching the letter 'a' + index in _digits.
    /// </summary>
    const int A = 0;
    const int B = 1;
    const int C = 2;
    const int D = 3;
    const int E = 4;
    const int F = 5;
    const int G = 6;

    /// <summary>
    /// Segments lit for the digits 0 to 9, in a..g order; codes 10 to 15 light nothing.
    /// </summary>
    static readonly string[] _digits = { "abcdef", "bc", "abdeg", "abcdg", "bcfg", "acdfg", "acdefg", "abc", "abcdefg", "abcdfg" };

    public BcdToSevenSegElm()
    {
      SetupPins();
    }

    public BcdToSevenSegElm(CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base(sim, xa, ya, xb, yb, f)
    {
      SetupPins();
    }

    protected override void CreatePins()
    {
      sizeX = 2;
      sizeY = _outNames.Length;
      pins = new Pin[_inNames.Length + _outNames.Length];
      for (int i = 0; i != _inNames.Length; i++)
        pins[i] = new Pin(i, SideW, _inNames[i]) { Input = true };
      for (int i = 0; i != _outNames.Length; i++)
        pins[_inNames.Length + i] = new Pin(i, SideE, _outNames[i]) { Output = true };
    }

    /// <summary>
    /// While store is high the outputs keep the digit they show; otherwise they follow the inputs.
    /// </summary>
    protected override void execute()
    {
      if (!pins[4].Value)
      {
        // A3 low, A2 high, A1 low, A0 high gives 4 | 1 = 5, whose entry "acdfg" lights a, c, d, f
        // and g.
        int code = (pins[0].Value ? 8 : 0) | (pins[1].Value ? 4 : 0) | (pins[2].Value ? 2 : 0) | (pins[3].Value ? 1 : 0);
        var lit = code < _digits.Length ? _digits[code] : "";
        for (int s = A; s <= G; s++)
          _outs[s] = lit.IndexOf((char)('a' + s)) >= 0;
        // The decimal point is switched off on every decode.
        _outs[G + 1] = false;
      }
      for (int s = 0; s != _outs.Length; s++)
        pins[_inNames.Length + s].Value = _outs[s];
    }
  }
}
