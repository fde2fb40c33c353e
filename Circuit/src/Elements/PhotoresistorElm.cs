/*
 * Models a resistor whose resistance follows a light level taken from its sensor input. A static
 * table of five points in the nested Graph, read through Vals, gives the resistance for a light
 * level; SetResistance picks the table segment and stores the result in r. stamp sets the
 * resistance before stamping. draw rechecks the light and updates the resistance and current text
 * once the light has moved by at least MinLightChange. UpdatePoints places the arrow polygons of
 * the light symbol that draw fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Circuit.Editors;
using CrossGraphics;
using CrossPlatformLibrary.Interface;

namespace Circuit.Elements
{
    public partial class PhotoresistorElm : ResistorElm
    {
        private partial class Graph : IEnumerable
        {
            private struct Point
            {
                public double X;
                public double Y;

                public Point(double x, double y)
                {
                    X = x;
                    Y = y;
                }
            }

            private List<Point> _pointsList;
            Point[] Points;

            public Graph()
            {
                _pointsList = new List<Point>();
                Points = new Point[] { };
            }

            public void Add(double x, double y)
            {
                _pointsList.Add(new Point(x, y));
                // Rebuilds the array from the list on each Add, so Points always matches the full
                // list.
                Points = _pointsList.ToArray();
            }
        }

        /// <summary>
        /// Shared by every photoresistor and filled once in the static constructor.
        /// </summary>
        private static readonly Graph Vals;
        double _light;
        /// <summary>
        /// Smallest change in light that makes draw recompute the resistance and current text.
        /// </summary>
        const double MinLightChange = 0.1;
        private CircuitPoint[] _arrow0;
        private CircuitPoint[] _arrow1;
        private CircuitPoint _center;

        public override string DescriptionText
        {
            get { return "Photoresistor"; }
        }

        public override string WikipediaUrl
        {
            get { return "https://en.wikipedia.org/wiki/Photoresistor"; }
        }

        public PhotoresistorElm()
        {
            // Default light level of 100, which the editor labels in lux.
            _sensorInput = 100;
        }

        public PhotoresistorElm(CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base(sim, xa, ya, xb, yb, f, st)
        {
            _sensorInput = st.nextTokenDouble();
        }

        protected override IEnumerable<object> DumpValues()
        {
            yield return r;
            yield return _sensorInput;
        }

        /// <summary>
        /// Sets the resistance the table gives for the light level: between two of its points it is
        /// interpolated on log scales, outside them it holds the end value.
        /// </summary>
        private void SetResistance()
        {
            for (int i = 0; i != Vals.Count; i++)
            {
                // Uses the first index whose following point's LightAt value is above _light, or
                // the last index when there is none.
                if (i == Vals.Count - 1 || _light < Vals.LightAt(i + 1))
                {
                    r = Vals.ResistanceAt(i, _light);
                    break;
                }
            }
        }

        /// <summary>
        /// The light level sets the resistance before it is stamped.
        /// </summary>
        public override void stamp()
        {
            _light = GetSensorInput();
            SetResistance();
            base.stamp();
        }

        public override void UpdatePoints()
        {
            base.UpdatePoints();
            double centerOffset = -(Dy / Dn / 2) - 2;
            double right = 5;
            _center = InterpPoint(Point2, centerOffset, -right);
            Rectangle = InterpPointRect(Point2, centerOffset, -right - 10);
            double baseOffset = -(Dy / Dn) - 9;
            // halfWidth is 8, -8 or 0 depending on the sign of Dpx1; the second arrow is twice as
            // wide as the first.
            double halfWidth = 8 * Math.Sign(Dpx1);
            _arrow0 = InterpPoints(_center, Point2, baseOffset, halfWidth);
            _arrow1 = InterpPoints(_center, Point2, baseOffset, 2 * halfWidth);
            CalculateCurrentText();
        }

        protected override void draw(IGraphics g)
        {
            var light = GetSensorInput();
            // For example, with _light at 100, a reading of 100.05 changes nothing, while 100.1
            // updates the resistance.
            if (Math.Abs(_light - light) >= MinLightChange)
            {
                _light = light;
                SetResistance();
                CalculateCurrentText();
            }
            // draw light symbol
            g.FillPolygon(Color.LightGray, new Polygon(Array.ConvertAll(_arrow0, p => (System.Drawing.PointF)p)));
            g.FillPolygon(Color.LightGray, new Polygon(Array.ConvertAll(_arrow1, p => (System.Drawing.PointF)p)));
            base.draw(g);
            DrawPost(g, Point1);
            DrawPost(g, Point2);
            SetBboxPoints(Point1, Point2, 6);
        }

        public override void getInfo(string[] arr)
        {
            arr[0] = "photoresistor";
            getBasicInfo(arr);
            arr[3] = "light = " + GetSensorInput();
            arr[4] = "R = " + GetUnitText(Resistance, Strings.Ohms);
        }

        public override EditInfo getEditInfo(int n)
        {
            return n == 1 ? new EditInfo("Light Level (lux)", GetSensorInput()) : base.getEditInfo(n);
        }

        /// <summary>
        /// Field 0 sets the resistance and field 1 the light level (through SetSensorInput).
        /// </summary>
        public override void setEditValue(int n, EditInfo ei)
        {
            if (n == 0)
            {
                Resistance = ei.Value;
            }
            if (n == 1)
            {
                SetSensorInput(ei);
            }
        }

        static PhotoresistorElm()
        {
            Vals = new Graph();

            // Five points, with the first value falling and the second rising.
            Vals.Add(1000000.0, 1.0);
            Vals.Add(200000.0, 10.0);
            Vals.Add(50000.0, 100.0);
            Vals.Add(18000.0, 400.0);
            Vals.Add(13000.0, 1000.0);
        }
    }
}
