/*
 * Maps values to vertical pixels in a frame set by Setup, and draws the frame's top, bottom and
 * left edges plus a zero line when zero lies strictly inside the range. Setup also picks a grid
 * step for the range.
 */
using System.Drawing;
using CrossGraphics;

namespace Circuit
{
    public class ValueGraph
    {
        public RectangleF Frame;
        private double _minValue;
        private double _maxValue;
        private float _height;
        private double _pixelsPerValue;
        private float _top;
        private double _majorSkip;
        private double _minLine;

        public const int MinLines = 2;
        public const int MaxLines = 20;

        public ValueGraph()
        {

        }

        public void Setup(double minValue, double maxValue, RectangleF frame)
        {
            Frame = frame;
            _minValue = minValue;
            _maxValue = maxValue;
            _height = frame.Height;
            // -5 to 5 over 200 pixels gives 20 pixels per unit.
            _pixelsPerValue = _height / (_maxValue - _minValue);
            _top = frame.Top;

            _majorSkip = FindValueSkip(_maxValue - _minValue);
            _minLine = _majorSkip;
        }

        public float ValueToY(double value)
        {
            // Higher values go up: with that setup, 0 lands 100 pixels below the top.
            return (float)(_top + _height - (value - _minValue) * _pixelsPerValue);
        }

        /// <summary>
        /// Draws the frame and, when it is in range, the zero line.
        /// </summary>
        public void Draw(IGraphics g)
        {
            var c = CrossGraphics.Color.Gray;
            g.DrawLine(c, Frame.Left, Frame.Top, Frame.Right, Frame.Top);
            g.DrawLine(c, Frame.Left, Frame.Bottom, Frame.Right, Frame.Bottom);
            g.DrawLine(c, Frame.Left, Frame.Top, Frame.Left, Frame.Bottom);
            if (_minValue < 0 && _maxValue > 0)
                g.DrawLine(c, Frame.Left, ValueToY(0), Frame.Right, ValueToY(0));
        }

        private static CrossGraphics.Font _font;
        private static float _lineFontHeight;

        /// <summary>
        /// Scales a step of 1 up by tens past the range over MaxLines, then down by fifths and
        /// halves while fewer lines would still cover it: a range of 10 gives 0.5, a range of 1000
        /// gives 50.
        /// </summary>
        private static double FindValueSkip(double yRange)
        {
            var minValueStep = 1.0;
            while (MaxLines * minValueStep < yRange)
                minValueStep *= 10;
            while (MaxLines * minValueStep * 0.2 >= yRange)
                minValueStep *= 0.2;
            while (MaxLines * minValueStep * 0.5 >= yRange)
                minValueStep *= 0.5;
            return minValueStep;
        }
    }
}
