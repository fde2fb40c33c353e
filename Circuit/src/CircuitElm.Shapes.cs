using System;
using System.Drawing;
using CrossGraphics;
using Color = CrossGraphics.Color;

namespace Circuit {
    /// <summary>
    /// Geometry and drawing helpers only the sensors, motor and microphone use.
    /// </summary>
    public abstract partial class CircuitElm {
        protected const double pi = Math.PI;

        protected static readonly Color DarkGrayColor = new Color(0.25f, 0.25f, 0.25f);
        protected static readonly Color WireColor = Color.Gray;

        /// <summary>
        /// Colour of the element's lines: dark gray, blue while selected.
        /// </summary>
        protected Color DragColor => NeedsHighlight ? Color.Blue : DarkGrayColor;

        /// <summary>
        /// False while the element is hidden; a hidden element draws no posts.
        /// </summary>
        public bool Visible { get; set; } = true;

        /// <summary>
        /// The point a fraction f of the way along the element.
        /// </summary>
        protected CircuitPoint Interpolate(double f) => InterpPoint(point1, point2, f);

        /// <summary>
        /// Point a moved f pixels along the element's direction and g pixels to its side.
        /// </summary>
        protected CircuitPoint InterpPoint(CircuitPoint a, double f, double g) {
            double ux = dn == 0 ? 0 : dx / dn, uy = dn == 0 ? 0 : dy / dn;
            return new CircuitPoint((int)Math.Round(a.X + ux * f + g * dpx1), (int)Math.Round(a.Y + uy * f + g * dpy1));
        }

        /// <summary>
        /// A small triangle from a towards b: its tip at a, its base f pixels along, 2g wide.
        /// </summary>
        protected static CircuitPoint[] InterpPoints(CircuitPoint a, CircuitPoint b, double f, double g) {
            double ddx = b.X - a.X, ddy = b.Y - a.Y, len = Math.Sqrt(ddx * ddx + ddy * ddy);
            double ux = len == 0 ? 0 : ddx / len, uy = len == 0 ? 0 : ddy / len;
            double bx = a.X + ux * f, by = a.Y + uy * f;
            return new[] { a, new CircuitPoint((int)Math.Round(bx + g * uy), (int)Math.Round(by - g * ux)), new CircuitPoint((int)Math.Round(bx - g * uy), (int)Math.Round(by + g * ux)) };
        }

        /// <summary>
        /// The body of a sensor drawn beside the element; S is its far corner.
        /// </summary>
        protected class SensorRect {
            public int X, Y, W = 10, H = 10;
            public CircuitPoint S;

            public static implicit operator RectangleF(SensorRect r) => new RectangleF(r.X, r.Y, r.W, r.H);
        }

        protected SensorRect Rectangle;

        protected SensorRect InterpPointRect(CircuitPoint a, double f, double g) {
            var p = InterpPoint(a, f, g);
            var r = new SensorRect { X = p.X, Y = p.Y };
            r.S = new CircuitPoint(r.X + r.W, r.Y + r.H);
            return r;
        }

        /// <summary>
        /// The far corner of the sensor's body grown to take in the line from (x1, y1) to (x2, y2).
        /// </summary>
        protected CircuitPoint GetSensorFarCorner(int w, int h, int x1, int x2, int y1, int y2) {
            int left = Rectangle == null ? 0 : Rectangle.X, top = Rectangle == null ? 0 : Rectangle.Y;
            return new CircuitPoint(Math.Max(left + w, Math.Max(x1, x2)), Math.Max(top + h, Math.Max(y1, y2)));
        }

        /// <summary>
        /// What a sensor senses (light level, temperature in kelvin), set from the edit field by SetSensorInput.
        /// </summary>
        protected double _sensorInput;

        protected double GetSensorInput() => _sensorInput;

        /// <summary>
        /// Takes the sensor's input from the edit and lays the element out again for it.
        /// </summary>
        protected void SetSensorInput(EditInfo ei) {
            _sensorInput = ei.Value;
            UpdatePoints();
        }

        protected string CurrentText { get; private set; }

        protected void CalculateCurrentText() {
            CurrentText = Utils.getCurrentText(current);
        }

        protected static string GetUnitText(double v, string unit) => Utils.getUnitText(v, unit);

        protected void setTerminalLength() {
            calcLeads(dn * 3 / 4);
        }

        bool _powerColor;

        /// <summary>
        /// With yellow set, setVoltageColor draws in the power colour instead of the voltage's.
        /// </summary>
        protected void setPowerColor(bool yellow) {
            _powerColor = yellow;
        }

        /// <summary>
        /// Green for a positive voltage, red for a negative one, gray near zero.
        /// </summary>
        protected void setVoltageColor(IGraphics g, double v) {
            if (_powerColor) {
                g.SetColor(Color.Orange);
            } else {
                g.SetColor(v > 0.01 ? Color.Green : v < -0.01 ? Color.Red : Color.Gray);
            }
        }

        protected void drawLead(IGraphics g, int post, CircuitPoint a, CircuitPoint b) {
            setVoltageColor(g, volts[post]);
            g.DrawLine(a, b);
        }

        protected void drawThickLine(IGraphics g, CircuitPoint a, CircuitPoint b, int width) {
            g.DrawThickLine(g.DrawColor, a, b);
        }

        protected void drawThickLinePt(IGraphics g, CircuitPoint a, CircuitPoint b, Color c) {
            g.DrawThickLine(c, a, b);
        }

        protected void drawPost(IGraphics g, CircuitPoint p, bool active) {
            g.SetColor(active ? Color.Red : WireColor);
            DrawPost(g, p);
        }

        /// <summary>
        /// A circle of r times the length around the middle, with a spoke at the angle (degrees).
        /// </summary>
        protected void drawSpinny(IGraphics g, double r, double angle, bool spoke) {
            double cx = (point1.X + point2.X) / 2.0, cy = (point1.Y + point2.Y) / 2.0, rad = r * dn;
            g.SetColor(NeedsHighlight ? Color.Blue : Color.Gray);
            g.DrawOval(cx - rad, cy - rad, 2 * rad, 2 * rad);
            if (spoke) {
                double a = angle * pi / 180;
                g.DrawLine(g.DrawColor, cx, cy, cx + rad * Math.Cos(a), cy + rad * Math.Sin(a));
            }
        }

        /// <summary>
        /// A coil of four turns from a to b (the middle points c1, c2 give its centre), coloured by v1 at a
        /// to v2 at b; m1 and m2 are the fractions left straight at each end.
        /// </summary>
        protected void drawCoil(IGraphics g, CircuitPoint a, CircuitPoint b, CircuitPoint c1, CircuitPoint c2, double v1, double v2, double m1, double m2) {
            const int segments = 32;
            var pts = new PointF[segments + 1];
            double ddx = b.X - a.X, ddy = b.Y - a.Y, len = Math.Sqrt(ddx * ddx + ddy * ddy);
            double px = len == 0 ? 0 : ddy / len, py = len == 0 ? 0 : -ddx / len;
            for (int i = 0; i <= segments; i++) {
                double f = (double)i / segments;
                double turn = f < m1 || f > 1 - m2 ? 0 : Math.Abs(Math.Sin((f - m1) / (1 - m1 - m2) * 4 * pi)) * 6;
                pts[i] = new PointF((float)(a.X + ddx * f + px * turn), (float)(a.Y + ddy * f + py * turn));
            }
            setVoltageColor(g, (v1 + v2) / 2);
            g.DrawPolyline(g.DrawColor, pts);
        }

        /// <summary>
        /// Moves the current dots on by the charge that flowed in the last time step.
        /// </summary>
        protected void updateDotCount() {
            double step = sim == null ? 0 : current * sim.timeStep * 1e4;
            _curcount = (_curcount + step) % 16;
        }

        protected void drawDots(IGraphics g, CircuitPoint a, CircuitPoint b, double pos) {
            if (current == 0) {
                return;
            }
            double ddx = b.X - a.X, ddy = b.Y - a.Y, len = Math.Sqrt(ddx * ddx + ddy * ddy);
            g.SetColor(Color.Orange);
            for (double d = ((pos % 16) + 16) % 16; d < len; d += 16) {
                g.FillOval(a.X + ddx * d / len - 2, a.Y + ddy * d / len - 2, 4, 4);
            }
        }
    }
}
