using System;
using System.Drawing;
using CrossGraphics;

namespace Circuit
{
    public partial class TimeGraph
    {
        private readonly TrackValues _times;
        private readonly int _nowIndex;
        private readonly double _nowTime;
        private readonly double _pixelsPerSec;

        public readonly float Right;
        public const float ControlPanelHeight = 33;
        public readonly int NumOffsetSamples;
        public readonly int NumDisplaySamples;
        public readonly int NumRecordedSamples;
        public readonly double DisplayDuration;
        public readonly double RecordDuration;
        public readonly double TotalRecordDuration;
        public readonly float Left;
        public readonly double TimeOffset;

        private static CrossGraphics.Font _timeFont;
        private static CrossGraphics.Font _timeSmallFont;
        private RectangleF _timeBarRect;
        private RectangleF _timeBarNubRect;
        private double _timeBarStartTime;
        private double _timeBarDuration;
        public const float TimeCommandAreaWidth = 100f;

        public double PixelsPerSec => _pixelsPerSec;

        public TimeGraph(int nowIndex, TrackValues times, int numRecords, double totalRecordDuration,
            double displayDuration, double timeOffset, float left, float right)
        {
            _nowIndex = nowIndex;
            _times = times;
            NumRecordedSamples = numRecords;
            _nowTime = times[nowIndex];
            DisplayDuration = displayDuration;
            // Record duration defaults to a tenth of the display: 20 ms displayed gives 2 ms.
            RecordDuration = displayDuration / 10.0;
            TotalRecordDuration = totalRecordDuration;
            TimeOffset = timeOffset;
            Left = left;
            Right = right;
            // Scale spans the whole record, not just the display: 400 px over 0.1 s gives 4000 px
            // per second.
            _pixelsPerSec = (right - left) / totalRecordDuration;
            // Current time shifted by the pan offset; the visible window ends here.
            var offsetTime = _nowTime + TimeOffset;
            // dur0 is the time covered by the recorded samples; a nowIndex of -1 takes
            // displayDuration instead.
            var dur0 = nowIndex == -1 ? displayDuration : _nowTime - times[(nowIndex - NumRecordedSamples) & (TrackValues.Capacity - 1)];
            // Enough history: the offset is the window start's sample offset from nowIndex, and the
            // display count the samples from there to the window end, looked up by time.
            if (dur0 >= displayDuration)
            {
                NumOffsetSamples = TimeToIndex(nowIndex, offsetTime - displayDuration) - nowIndex;
                NumDisplaySamples = TimeToIndex(nowIndex, offsetTime) - nowIndex - NumOffsetSamples;
            }
            else
            {
                // not enough OldTimes available to display displayDuration
                // Short history: record duration follows what exists, every record is displayed,
                // and the offset goes negative in proportion to the missing time.
                RecordDuration = dur0 / 10.0;
                NumDisplaySamples = numRecords;
                // Display 20 ms, dur0 15 ms, 100 records over 0.1 s: floor(-0.005 * 100 / 0.1)
                // gives -5.
                NumOffsetSamples = (int) Math.Floor(-(DisplayDuration - dur0) * NumRecordedSamples / totalRecordDuration);
            }
        }
    }
}
