using System;
using System.Drawing;

namespace Circuit {
    /// <summary>
    /// A point with fractional coordinates, used for leads and centres of elements.
    /// </summary>
    public struct CircuitPointD {
        public double X;
        public double Y;

        public CircuitPointD(double x, double y) {
            X = x;
            Y = y;
        }

        public double YPlus(double dy) => Y + dy;

        public static implicit operator CircuitPointD(CircuitPoint p) => new CircuitPointD(p.X, p.Y);

        public static implicit operator PointF(CircuitPointD p) => new PointF((float)p.X, (float)p.Y);
    }

    /// <summary>
    /// A grid point worked out along an element (InterpPoint).
    /// </summary>
    public class CircuitPointBresenham : CircuitPoint {
        public CircuitPointBresenham(int x, int y) : base(x, y) {
        }
    }
}
