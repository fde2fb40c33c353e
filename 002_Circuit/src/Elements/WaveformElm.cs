using CrossGraphics; 
using Circuit.Editors;
using CrossPlatformLibrary.Interface;

namespace Circuit.Elements
{
    /// <summary>
    /// Base class for sources. The waveform field picks the kind (WF_DC through WF_DEPENDENT), and
    /// that choice drives stamping, drawing and bandwidth.
    /// </summary>
    public abstract class WaveformElm : CircuitElm
    {
        protected int waveform;

        // constants for waveform types; WF_DC == 0 is DC source
        protected const int WF_DC = 0;
        protected const int WF_AC = 1;
        protected const int WF_SQUARE = 2;
        protected const int WF_TRIANGLE = 3;
        protected const int WF_SAWTOOTH = 4;
        protected const int WF_PULSE = 5;
        protected const int WF_DEPENDENT = 6;

        protected double frequency;
        protected double maxValue;
        protected double freqTimeZero;
        protected double bias;
        protected double phaseShift;
        protected double dutyCycle;
        protected string _customExpressionText;

        bool _customExpressionParsed;
        Expression _customExpression;

        protected const int circleSize = 17;

        #region Calcs

        protected abstract void DrawDC(IGraphics g);

        public bool IsDC
        {
            get { return waveform == WF_DC; }
        }

        public double Frequency
        {
            get { return frequency; }
        }

        /// <summary>
        /// Reset also marks the custom expression as needing to be parsed again.
        /// </summary>
        public override void reset()
        {
            freqTimeZero = 0;
            _customExpressionParsed = false;
        }

        /// <summary>
        /// Non-DC sources ask for a bandwidth of at least 20; DC uses the base value.
        /// </summary>
        public override double MinSimBandwidth
        {
            get { return IsDC ? base.MinSimBandwidth : 20; }
        }

        #endregion
        #region Gui

        protected virtual int DCSize
        {
            get { return 2; }
        }

        private CrossGraphics.Polygon _dependentPolygon;
        private float[] _acLine;

        public override void UpdatePoints()
        {
            base.UpdatePoints();
            int dcx = IsDC ? DCSize : 0;
            // A DC source shifts the polygon along the lead by DCSize pixels.
            CircuitPointBresenham topRight = InterpPoint(Point1, Point2, (dipx + 4 + dcx) / length);
            CircuitPointBresenham topLeft = InterpPoint(Point1, Point2, (dipx - 4 + dcx) / length);
            CircuitPointBresenham bottomRight = InterpPoint(Point1, Point2, (dipx + 14 + dcx) / length, 10 * dny / length);
            CircuitPointBresenham bottomLeft = InterpPoint(Point1, Point2, (dipx - 14 + dcx) / length, 10 * dny / length);

            _dependentPolygon = new CrossGraphics.Polygon(topRight, topLeft, bottomLeft, bottomRight, topRight);
            _acLine = new[]
                {
                    (float)(-5 + (dcx * 2) + (dipx + lead1.X)), (5 * Dny),
                    0, 0, 0,0,
                    (float)(5 + dipx),0
            };
        }

        protected virtual void DrawWaveformInterior(IGraphics g)
        {
        }

        protected virtual void DrawDependentInterior(IGraphics g)
        {
        }

        #endregion
        #region Canvas Stuff

        public override void stamp()
        {
            // DC stamps a voltage source without a value; other waveforms stamp the current
            // GetVoltage value.
            if (waveform == WF_DC)
                Circuit.StampVoltageSource(Node1, Node2, VoltSource);
            else
                Circuit.StampVoltageSource(Node1, Node2, VoltSource, GetVoltage());
        }

        #endregion
        protected override void draw(IGraphics g)
        {
            if (IsDC)
                DrawDC(g);
            else if (waveform == WF_AC)
                DrawWaveformInterior(g);
            else if (waveform == WF_DEPENDENT)
                DrawDependentInterior(g);

            // draw second lead
            DrawLead(g, lead2, Point2);

            // draw first lead, with bold line for voltage
            g.DrawThickLine(Color.Gray, Point1, lead1);

            // draw circle
            DrawCircle(g, Point1, Point2, dsign * circleSize * 1.2);

            if (IsVoltageMode)
            {
                if (IsDC)
                    drawWaveform(g, ref lead1);
                else if (waveform == WF_AC)
                    g.DrawPolyline(Color.Gray, _acLine);
                else
                    DrawPolygon(g, _dependentPolygon);
            }
            else
                DrawPosts(g);

            // Checks for null because UpdatePoints may not have run yet.
            if (waveform == WF_DEPENDENT && _dependentPolygon != null)
                DrawArrow(g, _dependentPolygon.Points[3], _dependentPolygon.Points[2]);

            drawWaveform(g, ref center);
        }

        // draw battery symbol in middle of vertical wire
        protected void drawWaveform(IGraphics g, ref CircuitPointD center)
        {
            var color = IsVoltageMode ? Color.Gray : Color.LightGray;

            g.DrawLine(color, center.X - 1, center.Y, center.X + 1, center.Y);
            g.DrawLine(color, center.X - 1, center.Y - 5, center.X - 1, center.Y + 5);
            g.DrawLine(color, center.X + 3, center.Y - 9, center.X + 3, center.Y + 9);
            g.DrawLine(color, center.X + 3, center.YPlus(-9), center.X + 3, center.YPlus(+9));
            g.DrawLine(color, center.X + 3, center.YPlus(-9), center.X + 3, center.YPlus(+9));
            g.DrawLine(color, center.X + 3, center.YPlus(-9), center.X + 3, center.YPlus(+9));
            g.DrawLineInt(color.R, color.G, color.B, center.X + 4, center.Y + 1, center.X + 4, center.Y - 1);
            g.DrawLine(color, center.X + 7, center.Y - 5, center.X + 7, center.Y + 5);
            g.DrawLine(color, center.X + 11, center.Y - 9, center.X + 11, center.Y + 9);
            g.DrawLineInt(color.R, color.G, color.B, center.X + 12, center.Y + 1, center.X + 12, center.Y - 1);
        }

        /// <summary>
        /// Only field 4 is handled: it opens the equation dialog with the element's current dump.
        /// </summary>
        public override void setEditValue(int n, EditInfo ei)
        {
            if (n == 4)
                CircuitEditInfo.Instance.StartDialog(EditDialogType.Equations, this, Dump());
        }
    }
}
