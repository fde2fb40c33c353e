/*
 * Manages which element values a scope plots, saves them, and draws them. A track pairs an element
 * with one of its info lines. A transient track follows the selection and is replaced when the
 * selection moves; a retained track stays until it is toggled off. Every change to the track list
 * goes through ChangeTracks, so readers never see a half-edited list. Draw calls DrawGraph before
 * DrawValues: DrawGraph sets _lastTimeGraph from the _times ring buffer and _numRecords, and the
 * values panel and touch handling then reuse that window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using CrossGraphics;
using Color = CrossGraphics.Color;

namespace Circuit
{
    public partial class Scope
    {
        /// <summary>
        /// The text fields of the scope's numeric settings: SetEditValue tells them apart by these.
        /// </summary>
        private static class EditField
        {
            public static readonly TextField Duration = new TextField("Display Duration");
            public static readonly TextField Min = new TextField("Manual Range: Min");
            public static readonly TextField Max = new TextField("Manual Range: Max");
            // The checkboxes have no text field; their ValueIndex is their place in EditValues.
            public const int DurationBox = 1, RangeBox = 4;
        }

        /// <summary>
        /// Tracks whose info line index is this value or higher are dropped by SetMaxIndex.
        /// </summary>
        private int _maxIndex = CircuitElm.InfoCount;

        /// <summary>
        /// Height in units of the scope view's minimum height.
        /// </summary>
        public float Height { get; set; } = 1;

        public SizeF Size { get; set; } = new SizeF(320, PrefMinHeight);

        public bool IsAutoAssigning { get; set; }

        /// <summary>
        /// A scope holding no track the user asked for is free to follow the selection.
        /// </summary>
        public bool Available => _tracks.All(t => t.RetentionPolicy == ScopeTrackRetentionPolicy.Transient);

        /// <summary>
        /// Available is also true with no tracks, so this extra count check keeps an empty scope
        /// from counting as transient.
        /// </summary>
        public bool IsTransient => _tracks.Count > 0 && Available;

        public IList<ScopeTrack> Tracks => _tracks;

        public ScopeTrack FindTrack(CircuitElm elm, int index) => _tracks.FirstOrDefault(t => t.Element == elm && t.Index == index);

        public bool isSelected(CircuitElm elm, int index) => FindTrack(elm, index) != null;

        /// <summary>
        /// Follows elm's first value line for the time being; null drops every track.
        /// </summary>
        public void setElm(CircuitElm elm)
        {
            if (elm == null)
            {
                ChangeTracks(list => list.Clear());
                return;
            }
            if (FindTrack(elm, 1) != null)
                return;
            ChangeTracks(list =>
            {
                list.RemoveAll(t => t.RetentionPolicy == ScopeTrackRetentionPolicy.Transient);
                list.Add(NewTrack(elm, 1, ScopeTrackRetentionPolicy.Transient));
            });
        }

        /// <summary>
        /// Toggles a kept track of elm's info line index; an auto-assigning scope only adds.
        /// </summary>
        public void setElm(CircuitElm elm, int index)
        {
            var track = FindTrack(elm, index);
            // On an auto-assigning scope, a second request for a retained track is ignored instead
            // of removing it.
            if (track != null && track.RetentionPolicy == ScopeTrackRetentionPolicy.Retained && IsAutoAssigning)
                return;
            ChangeTracks(list =>
            {
                if (track != null && track.RetentionPolicy == ScopeTrackRetentionPolicy.Retained)
                {
                    list.Remove(track);
                    return;
                }
                // An existing transient track for the same line is removed here and then added
                // again below as retained, which turns it into a kept track.
                list.RemoveAll(t => t.RetentionPolicy == ScopeTrackRetentionPolicy.Transient);
                // The oldest track makes room for the new one. For example, with MaxTracks 3 and
                // three retained tracks, the first is dropped, so three remain after the add.
                if (MaxTracks > 0 && list.Count >= MaxTracks)
                    list.RemoveAt(0);
                list.Add(NewTrack(elm, index, ScopeTrackRetentionPolicy.Retained));
            });
        }

        public void SetMaxIndex(int maxIndex)
        {
            _maxIndex = maxIndex;
            ChangeTracks(list => list.RemoveAll(t => t.Index >= maxIndex));
        }

        ScopeTrack NewTrack(CircuitElm elm, int index, ScopeTrackRetentionPolicy policy)
        {
            _trackCounter++;
            // The new track starts recording at the current write slot of the shared time buffer,
            // and each track takes the next colour number.
            return new ScopeTrack(elm, index, policy, _nextColor++, _times.NowIndex);
        }

        /// <summary>
        /// Tracks are changed on a copy, so a circuit step iterating the old list is not disturbed.
        /// </summary>
        void ChangeTracks(Action<List<ScopeTrack>> change)
        {
            // The list is edited as a copy and then swapped in whole. Code still holding the old
            // list keeps a consistent snapshot. The change notice is raised after the lock is
            // released.
            _tracksLock.EnterWriteLock();
            try
            {
                var list = new List<ScopeTrack>(_tracks);
                change(list);
                _tracks = list;
            }
            finally
            {
                _tracksLock.ExitWriteLock();
            }
            OnPropertyChanged(nameof(Tracks));
        }

        /// <summary>
        /// Forgets every recorded sample; recording starts again at the next step.
        /// </summary>
        public void resetGraph()
        {
            // The time buffer and every track's values are replaced together, so sample slots stay
            // aligned across tracks.
            _times = new TrackValues();
            foreach (var track in _tracks)
                track.LabeledValues = new TrackValues();
            _numRecords = 0;
            _cursor = null;
            OnPropertyChanged(nameof(Time));
        }

        /// <summary>
        /// Pans the display back to the newest samples.
        /// </summary>
        public void PanTo()
        {
            _timeOffset = 0;
            _panning = false;
            OnPropertyChanged(nameof(Time));
        }

        public void OnSizeChanged()
        {
            // The width is kept; the height is Height times PreferredHeight.
            Size = new SizeF(Size.Width, PreferredHeight * Height);
            OnPropertyChanged(nameof(Size));
        }

        private bool _cleanoutPending;

        /// <summary>
        /// Drops the tracks of elements that are no longer in the circuit, now and again at the next
        /// step, since an element may leave the list only after telling the scopes.
        /// </summary>
        private void CleanoutDeletedElementTracks()
        {
            // With no circuit nothing is removed, but the pending flag is still set. Tracks with a
            // null element are never removed here.
            var elms = Circuit?.Elms.ToList();
            if (elms != null)
                ChangeTracks(list => list.RemoveAll(t => t.Element != null && !elms.Contains(t.Element)));
            _cleanoutPending = true;
        }

        /// <summary>
        /// The scope's line in a circuit dump: its settings, then element index and info line of
        /// each kept track.
        /// </summary>
        public string Dump()
        {
            var elms = Circuit.Elms.ToList();
            // Transient tracks and tracks whose element has left the circuit are not written.
            var kept = _tracks.Where(t => t.RetentionPolicy == ScopeTrackRetentionPolicy.Retained && elms.Contains(t.Element)).ToList();
            var s = string.Format(CultureInfo.InvariantCulture, "o {0} {1:R} {2} {3:R} {4:R} {5}", AutoDecideDuration ? 1 : 0,
                DisplayDuration, AutoDecideValueRange ? 1 : 0, ManualValueMin, ManualValueMax, kept.Count);
            foreach (var t in kept)
                s += " " + elms.IndexOf(t.Element) + " " + t.Index;
            return s;
        }

        /// <summary>
        /// Reads what Dump wrote, st standing after the "o".
        /// </summary>
        public static Scope Undump(CirSim circuit, StringTokenizer st)
        {
            var scope = new Scope
            {
                AutoDecideDuration = st.nextTokenInt() != 0,
                DisplayDuration = st.nextTokenDouble(),
                AutoDecideValueRange = st.nextTokenInt() != 0,
                ManualValueMin = st.nextTokenDouble(),
                ManualValueMax = st.nextTokenDouble(),
                Circuit = circuit,
            };
            var elms = circuit.Elms.ToList();
            // Each pair is added through setElm, so it becomes a retained track. A pair that
            // appears twice toggles that track off again, and MaxTracks can drop earlier pairs.
            for (var n = st.nextTokenInt(); n > 0; n--)
            {
                // An element index outside the circuit's list makes the List indexer throw.
                var elm = elms[st.nextTokenInt()];
                scope.setElm(elm, st.nextTokenInt());
            }
            return scope;
        }

        public void MarkChanged()
        {
            // Raises a change notice for EditValues so the values can be read again.
            OnPropertyChanged(nameof(EditValues));
        }

        public override void Draw(IGraphics g)
        {
            var frame = new RectangleF(Position, Size);
            // Drawing works on a snapshot of the tracks, so list changes during the draw do not
            // affect it.
            var tracks = _tracks.ToArray();
            g.SetColor(Theme.Current.Background);
            g.FillRect(frame.X, frame.Y, frame.Width, frame.Height);
            // The values panel takes a third of the width, up to 160. For example, a 320-wide
            // scope gets about 107 for values and the rest for the graph.
            var valsWidth = ShowValues && tracks.Length > 0 ? Math.Min(frame.Width / 3, 160) : 0;
            GraphArea = new RectangleF(frame.X, frame.Y, frame.Width - valsWidth, frame.Height);
            _valsRect = new RectangleF(GraphArea.Right, frame.Y, valsWidth, frame.Height);
            DrawGraph(g, tracks);
            if (valsWidth > 0)
                DrawValues(g, tracks, _valsRect);
        }

        void DrawGraph(IGraphics g, ScopeTrack[] tracks)
        {
            // Ring-buffer indexes are wrapped with this mask, which works only if Capacity is a
            // power of two. At most Capacity minus 1 samples are shown.
            const int mask = TrackValues.Capacity - 1;
            var n = Math.Min(_numRecords, mask);
            _lastTimeGraph = null;
            if (n < 2)
                return;
            // NowIndex is the next slot to write, so the newest sample is one before it. When
            // NowIndex is 0, the index wraps to the last slot.
            var nowIndex = (_times.NowIndex - 1) & mask;
            var tg = _lastTimeGraph = new TimeGraph(nowIndex, _times, n, DisplayDuration, DisplayDuration,
                _timeOffset, GraphArea.Left, GraphArea.Right);
            // Slot indexes are listed from newest back to oldest and kept only if the time window
            // shows them.
            var shown = Enumerable.Range(0, n).Select(k => (nowIndex - k) & mask).Where(tg.IsShown).ToArray();
            double min = ManualValueMin, max = ManualValueMax;
            if (AutoDecideValueRange)
            {
                // NaN values are skipped. If none remain, the range falls back to -1 to 1.
                var values = tracks.SelectMany(t => shown.Select(i => t.LabeledValues[i])).Where(v => !double.IsNaN(v)).ToArray();
                AutoValueMin = min = values.Length > 0 ? values.Min() : -1;
                AutoValueMax = max = values.Length > 0 ? values.Max() : 1;
                // A flat range is widened so the scale has height. For example, if every value is
                // 5, the axis runs from 4 to 6.
                if (max - min < 1e-12)
                {
                    min -= 1;
                    max += 1;
                }
            }
            var vg = new ValueGraph();
            vg.Setup(min, max, GraphArea);
            vg.Draw(g);
            foreach (var track in tracks)
            {
                // Points are reversed so the polyline runs from the oldest to the newest sample.
                var points = shown.Where(i => !double.IsNaN(track.LabeledValues[i]))
                    .Select(i => new PointF(tg.TimeToX(_times[i]), vg.ValueToY(track.LabeledValues[i]))).Reverse().ToArray();
                if (points.Length > 1)
                    g.DrawPolyline(track.Color, points);
            }
            // The cursor is drawn last so it sits on top of the traces.
            _cursor?.Draw(g, tg, vg, tracks, _times);
        }

        private void DrawValuesHeadings(IGraphics g, RectangleF frame, float numberWidth)
        {
            g.SetColor(Color.Gray);
            // The columns are placed from the right edge: "Now" two number-widths in, and
            // "Min/Max" one number-width in.
            g.DrawString("Now", frame.Right - 2 * numberWidth, frame.Top);
            g.DrawString("Min/Max", frame.Right - numberWidth, frame.Top);
        }

        private void DrawValuesForTrack(IGraphics g, RectangleF frame, float numberWidth, ScopeTrack track)
        {
            // The heading takes the first MinTrackHeight. The remaining height is split among the
            // tracks, but each row is at least MinTrackHeight tall.
            var rowHeight = Math.Max(MinTrackHeight, (frame.Height - MinTrackHeight) / Math.Max(1, _tracks.Count));
            var y = frame.Top + MinTrackHeight + track.TrackNum * rowHeight;
            g.SetColor(track.Color);
            g.DrawString(track.Label, frame.Left + 2, y);
            g.DrawString(EditInfo.getUnitText(track.LastValue, ""), frame.Right - 2 * numberWidth, y);
            // Min and max are shown only when DrawGraph has set up a time window, which needs at
            // least two records.
            if (_lastTimeGraph == null)
                return;
            // These are the same slots DrawGraph plotted, so the min and max match the visible
            // part of the trace.
            var values = Enumerable.Range(0, Math.Min(_numRecords, TrackValues.Capacity - 1))
                .Select(k => (_times.NowIndex - 1 - k) & (TrackValues.Capacity - 1)).Where(_lastTimeGraph.IsShown)
                .Select(i => track.LabeledValues[i]).ToArray();
            if (values.Length > 0)
                g.DrawString(EditInfo.getUnitText(values.Min(), "") + "/" + EditInfo.getUnitText(values.Max(), ""), frame.Right - numberWidth, y);
        }

        /// <summary>
        /// A touch on the graph puts the cursor on the sample under it.
        /// </summary>
        public override void TouchesBegan(CanvasTouch[] touches, CanvasKeys keys)
        {
            var tg = _lastTimeGraph;
            // Only the first touch counts, and only inside the graph area after a graph has been
            // drawn.
            if (tg == null || touches.Length == 0 || !GraphArea.Contains(touches[0].Location))
                return;
            _cursor = new ScopeCursor(tg.XToIndex(touches[0].Location.X));
            // The flag is set here; HasCursor listeners are then notified so the cursor can be
            // shown.
            _cursorMoved = true;
            OnPropertyChanged(nameof(HasCursor));
        }
    }
}
