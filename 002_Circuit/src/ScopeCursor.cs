using System.Collections.Generic;
using System.Drawing;
using CrossGraphics;

namespace Circuit
{
    /// <summary>
    /// One value box on the cursor for a track; Top and Bottom are read straight from Frame.
    /// </summary>
    public class ScopeCursorBox
    {
        public RectangleF Frame;
        public ScopeTrack Track;
        public bool Dragging;
        public double Value;
        public double TrackValue;
        public float DesiredY;

        public float Top => Frame.Top;

        public float Bottom => Frame.Bottom;
    }

    /// <summary>
    /// TimeIndex exposes the stored sample index read-only.
    /// </summary>
    public class ScopeCursor
    {
        private int _history;
        private int _index;
        private List<ScopeCursorBox> _boxes;
        private CrossGraphics.Color _color;
        private CrossGraphics.Color _triggerIconColor;
        private CrossGraphics.Color _boxBackColor;
        private CrossGraphics.Color _textColor;
        private static CrossGraphics.Font LabelFont;
        private const float pad = 4f;
        /// <summary>
        /// Same 22 as Scope's MinTrackHeight.
        /// </summary>
        public const float BoxHeight = 22f;
        private const float marg = 8f;
        private const int TriggerIconWidth = 10;

        public int TimeIndex => _index;
    }
}
