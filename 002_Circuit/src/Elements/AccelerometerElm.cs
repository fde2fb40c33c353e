using CrossGraphics;

namespace Circuit.Elements
{
  public class AccelerometerElm : ChipElm
  {
    double _peakAmplitude;
    /// <summary>
    /// One acceleration per axis, in the same X, Y, Z order as _names.
    /// </summary>
    double[] _accel = new double[] { 0, 0, 0 };

    public override string DescriptionText => "accelerometer: outputs voltage proportional to acceleration";

    public override string WikipediaUrl => "Accelerometer";

    protected override void CreatePins()
    {
    }

    public override void doStep()
    {
    }

    public override void setEditValue(int n, EditInfo ei)
    {
    }

    static string[] _names = new string[] { "X", "Y", "Z" };
  }
}
