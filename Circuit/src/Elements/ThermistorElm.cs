/*
 * Models a thermistor: a resistor whose resistance is computed from a temperature in kelvin given
 * by its sensor input. UpdatePoints reads that temperature; when it has moved by 0.01 K or more,
 * it stores it in _t and calls SetResistance, which solves 1/T = _a + _b ln R for R. The same
 * method places the short line inside the symbol, whose position moves with temperature, and draw
 * paints it.
 */
using System;
using System.Globalization;
using Circuit.Editors;
using CrossPlatformLibrary.Interface;
using CrossGraphics;

namespace Circuit.Elements
{
    public class ThermistorElm : ResistorElm
    {
        /// <summary>
        /// These start at zero, so the first SetResistance fills them with the default curve.
        /// </summary>
        double _a, _b, _c;
        double _t;
        /// <summary>
        /// Lower bound for _t that keeps 1/_t finite; a temperature of 0 K or below is clamped to
        /// it.
        /// </summary>
        const double MinTemperature = 1e-12;
        const double MinParam = 1e-12;
        private CircuitPoint[] _linePoints;

        public override string DescriptionText
        {
            get { return "Thermistor"; }
        }

        public override string WikipediaUrl
        {
            get { return "https://en.wikipedia.org/wiki/Thermistor"; }
        }

        public ThermistorElm()
        {
            // The default of 298.15 K is 25 °C, where the default curve gives 10 kΩ.
            _sensorInput = 298.15;
        }

        public ThermistorElm(CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base(sim, xa, ya, xb, yb, f, st)
        {
            _sensorInput = st.nextTokenDouble();
        }

        protected override System.Collections.Generic.IEnumerable<object> DumpValues()
        {
            yield return r;
            yield return _sensorInput;
        }

        private void SetResistance()
        {
            if (_t < MinTemperature)
                _t = MinTemperature;
            // When any coefficient is almost zero, all three are set again: an NTC thermistor of
            // 10 kΩ at 25 °C with B = 3950 K, so 1/T = _a + _b ln R; this model has no use for _c.
            if (Math.Abs(_a) < MinParam || Math.Abs(_b) < MinParam || Math.Abs(_c) < MinParam)
            {
                _b = 1 / 3950.0;
                _a = 1 / 298.15 - _b * Math.Log(10000);
                _c = 1;
            }
            // Falls as the temperature rises: 10 kΩ at 25 °C, about 3.6 kΩ at 50 °C.
            r = Math.Exp(((1.0 / _t) - _a) / _b);
        }

        public override void UpdatePoints()
        {
            base.UpdatePoints();
            double temperature = GetSensorInput();
            if (Math.Abs(_t - temperature) >= 0.01)
            {
                _t = temperature;
                SetResistance();
                CalculateCurrentText();
            }
            double right = 5;
            double centerOffset = -(Dy / Dn / 2) - 2;
            CircuitPoint center = InterpPoint(Point2, centerOffset, -right);

            // Zero at or below 297.15 K; above that it grows with temperature, so 300 K gives
            // about 3.33.
            double temperatureRatio = _t > (273.15 + 24) ? (_t / 90) : 0;

            double baseOffset = -(Dy / Dn) - 9;
            CircuitPoint basePoint = InterpPoint(Point1, Point2, baseOffset);
            // Each end lies on the line from basePoint through center. The start is at basePoint +
            // (center - basePoint)(1.6 ratio - 0.4), and the end uses 1.3 and 0.3. With ratio 0,
            // they sit 0.4 and 0.3 of that distance on the side away from center.
            CircuitPoint lineStart = new CircuitPoint((float)((center.X - basePoint.X) * 1.6 * temperatureRatio - (center.X - basePoint.X) * .4 + basePoint.X), (float)((center.Y - basePoint.Y) * 1.6 * temperatureRatio - (center.Y - basePoint.Y) * .4 + basePoint.Y));
            CircuitPoint lineEnd = new CircuitPoint((float)((center.X - basePoint.X) * 1.3 * temperatureRatio - (center.X - basePoint.X) * .3 + basePoint.X), (float)((center.Y - basePoint.Y) * 1.3 * temperatureRatio - (center.Y - basePoint.Y) * .3 + basePoint.Y));

            double rectOffset = -(Dy / Dn / 2) - 2;
            Rectangle = InterpPointRect(Point2, rectOffset, -right - 10);
            Rectangle.S = GetSensorFarCorner(Rectangle.W, Rectangle.H, lineStart.X, lineEnd.X, lineStart.Y, lineEnd.Y);

            _linePoints = InterpPoints(lineStart, lineEnd, 1.4, 10);
        }

        protected override void draw(IGraphics g)
        {
            g.FillSquare(Color.LightGray, Rectangle);
            g.DrawLine(Color.Black, _linePoints[0], _linePoints[1]);

            base.draw(g);
            DrawPost(g, Point1);
            DrawPost(g, Point2);
            // The bounding box height follows the rectangle's far corner set in UpdatePoints.
            SetBboxPoints(Point1, Point2, Rectangle.S.Y + 1 - Rectangle.Y);
        }

        public override void getInfo(string[] arr)
        {
            arr[0] = "Thermistor";
            getBasicInfo(arr);
            arr[3] = "R = " + GetUnitText(Resistance, Strings.Ohms);
            // Shown in degrees Celsius by subtracting 273.15 from the kelvin value.
            arr[4] = "Temperature = " + (_t - 273.15).ToString(CultureInfo.InvariantCulture) + " degrees C";
        }

        public override EditInfo getEditInfo(int n)
        {
            return n == 1 ? new EditInfo("Temperature (K)", GetSensorInput()) : base.getEditInfo(n);
        }

        public override void setEditValue(int n, EditInfo ei)
        {
            if (n == 0) Resistance = ei.Value;
            if (n == 1) SetSensorInput(ei);
        }
    }
}
