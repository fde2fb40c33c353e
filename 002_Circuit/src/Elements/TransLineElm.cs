using Circuit.Editors;
using CrossPlatformLibrary.Interface;
using CrossGraphics;

namespace Circuit.Elements
{
    /// <summary>
    /// Transmission line element. Only its state fields are shown here: two voltage histories, a
    /// pointer into them, and two voltage sources.
    /// </summary>
    public class TransLineElm : CircuitElm
    {
        private double delay;
        private double imped;
        private double[] voltageL;
        private double[] voltageR;
        private int lenSteps;
        private int ptr;
        private int width;
        private CircuitPoint[] posts;
        private CircuitPoint[] inner;
        private CircuitPoint ps1;
        private CircuitPoint ps2;
        private int voltSource1;
        private int voltSource2;
        private double current1;
        private double current2;
        private double curCount1;
        private double curCount2;
    }
}
