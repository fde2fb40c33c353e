/*
 * Keeps a time-series display of tracks: StartIteration records each simulation time in a ring of
 * samples and lets every track take its own sample, WriteCsv writes that history newest first, and
 * DrawValues lays out per-track values. It also edits itself: BeginEdit and EndEdit bracket a
 * session that shows a record button and ends by asking the circuit to be analysed again,
 * EditValues lists the duration and value-range fields, and SetEditValue applies one of them.
 * Display duration is kept in seconds but shown and entered in milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using CrossGraphics;

namespace Circuit
{
    public partial class Scope : CanvasContent, IEditable
    {
        private int _graphWidth;
        private double _lastTime;
        private bool _timeChanged;

        // we save the desired duration so we can return to it if the user switches back to auto.
        private double _desiredDuration;
        private bool _durationChanged;
        private float _valueHeight;
        private float _textHeight;
        /// <summary>
        /// Limits, in seconds, for an automatically chosen duration: 1 µs to 5 s.
        /// </summary>
        public const double MinAutoDisplayDuration = 1e-06;
        public const double MaxAutoDisplayDuration = 5;
        private bool _restoring;
        private double _savedDuration;
        private bool _autoDecidedDuration;
        private long _autoDecidedDurationMillis;
        private bool _autoRangeChanged;
        private double _rangeMin;
        private double _rangeMax;
        private double AutoValueMin;
        private double AutoValueMax;
        private bool _rangeValid;
        private ScopeCursor _cursor;
        public static int InitialNumSamples;
        private CrossGraphics.Button recordButton;
        private bool _cursorMoved;
        private double _triggerTimeOffset;
        private const float PrefMinHeight = 240f;
        private const float PrefMaxHeight = 480f;

        // cursor feature

        private ScopeCursorBox _touchingTrigger;
        private bool _triggerDragged;

        // panning

        private bool _panning;
        private PointF _panStartPt;
        private double _panStartOffset;

        private Dictionary<nint, CanvasTouch> _activeTouches;

        // stuff for dragging divider between scope and data region

        private RectangleF _valsRect;

        // display data for time graph, to know which value the user clicked on

        private TimeGraph _lastTimeGraph;

        private RectangleF _clickArea;
        private RectangleF _pauseRect;

        // time offset of the display, in seconds, not including offset from panning
        private double _timeOffset;

        /// <summary>
        /// Time of each sample, in the same ring slots the tracks use.
        /// </summary>
        private TrackValues _times;

        private readonly object _graphEntity;
        private readonly object _uiEntity;
        private readonly object _valuesEntity;
        private readonly object _timeEntity;
        private readonly object _cursorEntity;
        private const float MinTrackHeight = 22f;
        private CrossGraphics.Font _valueFont;
        /// <summary>
        /// Incremented once per StartIteration.
        /// </summary>
        private int _numRecords;
        private double _recordTime;
        private bool _triggerPending;
        private bool _triggered;
        private int _triggeredTimeIndex;
        private System.Threading.ReaderWriterLockSlim _tracksLock;
        private int _trackCounter;
        private List<ScopeTrack> _tracks;
        private static int _nextColor;

        public Scope()
        {
            _times = new TrackValues();
            _tracks = new List<ScopeTrack>();
            _tracksLock = new System.Threading.ReaderWriterLockSlim();
        }

        public int NumSamples { private get; set; }

        public double Time { get; private set; }

        public bool Stacked { private get; set; }

        public double StackedAmount { private get; set; } = 1.0;

        public bool ShowValues { private get; set; } = true;

        public bool AutoDecideDuration { private get; set; } = true;

        /// <summary>
        /// Seconds; 0.02 is shown as 20 in the duration field.
        /// </summary>
        public double DisplayDuration { private get; set; } = 0.02;

        public bool AutoDecideValueRange { private get; set; } = true;

        public double ManualValueMin { private get; set; } = -5;

        public double ManualValueMax { private get; set; } = 5;

        public bool Paused { private get; set; } = false;

        private void HandleRecordButton(object sender, EventArgs e)
        {
            // Only with auto duration off is the saved duration copied, as milliseconds: 0.02 s
            // becomes 20.
            if (!AutoDecideDuration)
            {
                _autoDecidedDurationMillis = (long)(_savedDuration * 1000);
            }
        }

        public string Name { get; }

        public void BeginEdit(string name)
        {
            // The button is made and its click hooked once; later sessions only show it again.
            if (recordButton == null)
            {
                recordButton = new CrossGraphics.Button("Record");
                recordButton.Clicked += HandleRecordButton;
            }
            recordButton.Visible = true;
            // Kept so the record button can copy it while auto duration is off.
            _savedDuration = DisplayDuration;
        }

        public void EndEdit()
        {
            // Assumes BeginEdit ran first, since the button is made there.
            recordButton.Visible = false;
            _desiredDuration = _savedDuration = DisplayDuration;
            _autoDecidedDuration = _durationChanged = true;
            // Ends any drag, resets the action and asks the circuit to be analysed again.
            EndCircuitEdit(Circuit); // re-run circuit if it used scope values
        }

        /// <summary>
        /// A paused scope asks for the larger height.
        /// </summary>
        public float PreferredHeight => Paused ? PrefMaxHeight : PrefMinHeight;

        public IEnumerable<EditInfo> EditValues
        {
            get
            {
                // A scope with no tracks offers no fields at all.
                if (_tracks.Count == 0) yield break;
                // Shown in milliseconds; SetEditValue scales entries back by 0.001.
                var ei = new EditInfo("Display Duration", DisplayDuration * 1000, 0, 0)
                {
                    IsClassic = false, textf = EditField.Duration
                };
                yield return ei;
                ei = new EditInfo(null, EditInfo.None, double.NaN, double.NaN) {IsChecked = AutoDecideDuration, ValueIndex = EditField.DurationBox};
                yield return ei;

                ei = new EditInfo("Manual Range: Min", ManualValueMin, double.NaN, double.NaN) {textf = EditField.Min};
                // The span goes on the Min field, prefixed "Max-Min " once it reaches 1000.
                ei.Unit = ((ManualValueMax - ManualValueMin) >= 1000 ? "Max-Min " : "") +
                          EditInfo.getUnitText(ManualValueMax - ManualValueMin, "");
                ei.UnitWidth = 100;
                yield return ei;

                ei = new EditInfo("Manual Range: Max", ManualValueMax, double.NaN, double.NaN) {textf = EditField.Max};
                ei.Unit = EditInfo.getUnitText(ManualValueMax - ManualValueMin, "");
                ei.UnitWidth = 100;
                yield return ei;

                yield return new EditInfo(null, EditInfo.None, double.NaN, double.NaN)
                {
                    IsChecked = AutoDecideValueRange, ValueIndex = EditField.RangeBox
                };
            }
        }

        public void SetEditValue(EditInfo ei)
        {
            // Fields without a text field are the two checkboxes, told apart by ValueIndex.
            if (ei.textf == null)
            {
                // toggling the autorange or the auto duration button
                if (ei.ValueIndex == EditField.RangeBox)
                    AutoDecideValueRange = ei.CheckboxChecked;
                else
                    AutoDecideDuration = ei.CheckboxChecked;
            }
            else
            {
                // text value entered
                ei.TryParse(out double val);
                // An entry of 50 becomes 0.05 s, stored as both the shown and the desired
                // duration.
                if (ei.textf == EditField.Duration)
                {
                    // duration
                    _desiredDuration = DisplayDuration = val*0.001;
                }
                else if (ei.textf == EditField.Min)
                {
                    // min
                    ManualValueMin = ei.Value;
                    // Keeps min below max: a min of 7 with max 5 moves max to 8.
                    if (ManualValueMax <= ManualValueMin)
                        ManualValueMax = ManualValueMin + 1;
                }
                else
                {
                    // max
                    ManualValueMax = ei.Value;
                    // Likewise a max of -2 with min 0 moves min to -3.
                    if (ManualValueMin >= ManualValueMax)
                        ManualValueMin = ManualValueMax - 1;
                }
            }

            // Any edit marks the duration as changed.
            _autoDecidedDuration = _durationChanged = true;
        }

        protected override void OnPropertyChanged(string name)
        {
            base.OnPropertyChanged(name);
        }

        public RectangleF GraphArea { get; private set; }

        private void DrawValues(IGraphics g, ScopeTrack[] tracks, RectangleF frame)
        {
            var numTracks = tracks.Length;
            if (numTracks == 0)
                return;
            // Width of the widest expected number, capped at half of one track's share of the
            // frame height: 200 high with 4 tracks caps it at 25.
            var numberWidth = g.MeasureText("-0.00000").Width;

            // CGGraphics always takes the cap, whatever the measured text.
            if (g is CGGraphics)
                numberWidth = 0.5f * frame.Height / numTracks;
            if (numberWidth > 0.5 * frame.Height / numTracks)
                numberWidth = 0.5f * frame.Height / numTracks;
            if (ShowValues)
            {
                DrawValuesHeadings(g, frame, numberWidth);
            }

            for (var i = 0; i < numTracks; i++)
            {
                var track = tracks[i];
                DrawValuesForTrack(g, frame, numberWidth, track);
            }
        }

        public int ValueFontSize { set; private get; } = 16;

        public bool HasCursor => _cursor != null;

        public void StartIteration(CirSim circuit)
        {
            var t = circuit.Time;
            _numRecords++;
            _times.Add(t);
            // Removing tracks of deleted elements waits for the next iteration.
            if (_cleanoutPending)
            {
                CleanoutDeletedElementTracks();
                _cleanoutPending = false;
            }
            var num = 0;
            foreach (var track in _tracks)
            {
                // Each track gets its position in the list.
                track.StartIteration(num++);
            }
        }

        public void WriteCsv(TextWriter output, string fieldDelimeter)
        {
            var num = _tracks.Count;
            if (num == 0)
                return;
            var nowIndex = _times.NowIndex;
            // Every one of the Capacity slots is written, one row each.
            var histSize = TrackValues.Capacity;
            for (var ti = 0; ti < histSize; ti++)
            {
                // Newest first: with NowIndex 5 the rows read slots 4, 3, 2, 1, 0, then 2047 and
                // down; the mask needs Capacity to be a power of two.
                var i = (nowIndex - ti - 1) & (histSize - 1);
                output.Write(_times[i]);
                foreach (var track in _tracks)
                {
                    // Each row is the time, then one G9 value per track, joined by the delimiter.
                    output.Write("{0}{1:G9}", fieldDelimeter, track.LabeledValues[i]);
                }

                output.WriteLine();
            }
        }

        public int MaxTracks { set; private get; }

        public int NumTracks => _tracks.Count;

        public void RemoveElement(CircuitElm elm)
        {
            // Cleanup runs if any track is tied to an element at all.
            if (_tracks.Any(x => x.Element != null))
            {
                CleanoutDeletedElementTracks();
            }
        }

        public CirSim Circuit { get; internal set; }

        private static void EndCircuitEdit(CirSim c)
        {
            // A drag element in progress is deleted before the circuit is reset and re-analysed.
            if (c.dragElm != null)
                c.dragElm.delete();
            c.dragElm = null;
            c.ResetAction();
            c.needAnalyze();
        }
    }
}
