using System;

namespace Circuit
{
    public partial class TimeGraph
    {
        /// <summary>
        /// The unwrapped index, at most nowIndex, of the newest recorded sample taken at or before
        /// time; the oldest recorded one when all are later.
        /// </summary>
        private int TimeToIndex(int nowIndex, double time)
        {
            var k = 0;
            while (k < NumRecordedSamples - 1 && _times[(nowIndex - k) & (TrackValues.Capacity - 1)] > time)
                k++;
            return nowIndex - k;
        }

        /// <summary>
        /// True when the sample at ring index i lies in the displayed window.
        /// </summary>
        public bool IsShown(int i)
        {
            var t = _times[i];
            var end = _nowTime + TimeOffset;
            return t <= end && t >= end - DisplayDuration;
        }

        public float TimeToX(double t)
        {
            return Right - (float)((_nowTime + TimeOffset - t) / DisplayDuration * (Right - Left));
        }

        /// <summary>
        /// The ring index of the recorded sample nearest to x.
        /// </summary>
        public int XToIndex(float x)
        {
            var time = _nowTime + TimeOffset - (Right - x) / (Right - Left) * DisplayDuration;
            return TimeToIndex(_nowIndex, time) & (TrackValues.Capacity - 1);
        }
    }
}
