using System.Collections.Generic;
using System.Drawing;

namespace Circuit
{
    /// <summary>
    /// One finger on the canvas: where it is in canvas units, and the frames it passed through.
    /// </summary>
    public class CanvasTouch
    {
        public class TouchFrame
        {
            public RectangleF Frame;
            public float X => Frame.X;
        }

        readonly List<TouchFrame> _frames = new List<TouchFrame>();

        public CanvasTouch(nint id, object canvas, PointF location, long creationTimeStampMs)
        {
            Id = id;
            Canvas = canvas;
            CreationTimeStampMs = creationTimeStampMs;
            Location = location;
        }

        public nint Id { get; }

        /// <summary>
        /// The view the touch is on.
        /// </summary>
        public object Canvas { get; }

        public long CreationTimeStampMs { get; }

        /// <summary>
        /// How long a touch must be held before it activates.
        /// </summary>
        public long MinTouchTimeMs { get; set; } = 500;

        public PointF Location
        {
            get => _location;
            set
            {
                _location = value;
                _frames.Add(new TouchFrame { Frame = new RectangleF(value.X, value.Y, 0, 0) });
            }
        }
        PointF _location;

        public IEnumerable<TouchFrame> GetFrames() => _frames;

        /// <summary>
        /// True once the touch ended or was cancelled.
        /// </summary>
        public bool IsInactive { get; set; }

        /// <summary>
        /// True while the touch drags a selection rectangle.
        /// </summary>
        public bool IsSelecting { get; set; }

        public double? ActivationTime { get; private set; }

        public void HasActivated(double time)
        {
            ActivationTime = time;
        }
    }
}
