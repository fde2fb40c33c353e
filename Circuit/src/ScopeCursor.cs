/*
 * Marks one sample of a scope display: Draw puts a vertical line at that sample's time and, for
 * each track, a value box beside the line centred on the track's value. The boxes are rebuilt on
 * every draw and kept in a list, so they describe the last drawing.
 */
using System.Collections.Generic;
using System.Drawing;
using CrossGraphics;

namespace Circuit
{
    public class ScopeCursorBox
    {
        public RectangleF Frame;
        public ScopeTrack Track;
        public bool Dragging;
        /// <summary>
        /// Value and TrackValue are both set to the sample's value when the box is made.
        /// </summary>
        public double Value;
        public double TrackValue;
        public float DesiredY;

        public float Top => Frame.Top;

        public float Bottom => Frame.Bottom;
    }

    public class ScopeCursor
    {
        private int _history;
        /// <summary>
        /// A slot in the sample ring, fixed at construction.
        /// </summary>
        private int _index;
        private List<ScopeCursorBox> _boxes;
        private CrossGraphics.Color _color;
        private CrossGraphics.Color _triggerIconColor;
        private CrossGraphics.Color _boxBackColor;
        private CrossGraphics.Color _textColor;
        private static CrossGraphics.Font LabelFont;
        private const float pad = 4f;
        public const float BoxHeight = 22f;
        private const float marg = 8f;
        private const int TriggerIconWidth = 10;

        public int TimeIndex => _index;

        public ScopeCursor(int index)
        {
            _index = index;
            _color = CrossGraphics.Color.Orange;
            _boxBackColor = CrossGraphics.Color.White;
            _textColor = CrossGraphics.Color.Black;
            _boxes = new List<ScopeCursorBox>();
        }

        /// <summary>
        /// A vertical line at the cursor's sample and, beside it, a box per track with its value.
        /// </summary>
        public void Draw(IGraphics g, TimeGraph tg, ValueGraph vg, ScopeTrack[] tracks, TrackValues times)
        {
            var x = tg.TimeToX(times[_index]);
            g.DrawLine(_color, x, vg.Frame.Top, x, vg.Frame.Bottom);
            _boxes.Clear();
            foreach (var track in tracks)
            {
                // Every track is read at the same ring slot as the time.
                var value = track.LabeledValues[_index];
                var y = vg.ValueToY(value);
                var box = new ScopeCursorBox
                {
                    Track = track, Value = value, TrackValue = value, DesiredY = y,
                    Frame = new RectangleF(x + marg, y - BoxHeight / 2, 80, BoxHeight),
                };
                _boxes.Add(box);
                g.SetColor(_boxBackColor);
                g.FillRect(box.Frame.X, box.Frame.Y, box.Frame.Width, box.Frame.Height);
                g.SetColor(_textColor);
                // Text is inset by pad from the box's top-left corner.
                g.DrawString(EditInfo.getUnitText(value, ""), box.Frame.X + pad, box.Frame.Y + pad);
            }
        }
    }
}
