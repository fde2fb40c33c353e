/*
 * Holds part of the circuit simulator's state: drawing switches set through write-only properties,
 * grid spacing, theme and canvas size, simulation time and time-step limits, error reporting, and
 * the flat arrays used to solve the circuit matrix. Host code configures an instance by assigning
 * properties such as Repository, Theme and the audio and acceleration factories, which are only
 * stored in private fields. Edits to the element list, such as wire cleanup and deleting
 * auto-routed wires, run inside a lock on the _listLock object and then set _needsAnalysis. Errors
 * set the sticky _hasError flag and are forwarded to the Error event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using Circuit.Elements;
using CircuitLib.Audio;
using CrossGraphics;
using SimpleDependencyInjection;
using Color = CrossGraphics.Color;

namespace Circuit {
    public partial class CirSim : IEditable, System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// Optional repository; AddElement and CleanupWiring reach it through the null-conditional
        /// operator, so with no repository assigned the recording step is skipped and the edit
        /// still happens.
        /// </summary>
        private ICircuitRepository _repo;

        public ICircuitRepository Repository {
            set {
                _repo = value;
            }
        }

        public SubcircuitRepo SubcircuitRepo {
            set {
                _subcircuitRepo = value;
            }
        }

        public CirSim ParentCircuit {
            set {
                _parentCircuit = value;
            }
        }

        private const double pi = 3.141592653589793;

        private List<Scope> _scopeList;

        public event EventHandler ScopeListChanged;

        private Random random;

        private SubcircuitRepo _subcircuitRepo;
        private CirSim _parentCircuit;

        private const int MaxScopes = 1;

        public bool ShowDots {
            set { _showDots = value; }
        }
        private bool _showDots;

        public bool ShowHighlight {
            set { _showHighlight = value; }
        }
        private bool _showHighlight;

        public bool ShowElectronFlow {
            set { _showElectronFlow = value; }
        }
        private bool _showElectronFlow;
        /// <summary>
        /// Conventional direction is reported whenever electron flow is off, so the two readings
        /// can never both be true.
        /// </summary>
        public bool IsConventional => !_showElectronFlow;

        private bool _optionFlag;

        public bool ShowVoltage {
            set { _showVoltage = value; }
        }
        private bool _showVoltage;

        public bool ShowPosts {
            get { return _showPosts; }
            set { _showPosts = value; }
        }
        private bool _showPosts;

        public bool ShowPower {
            set { _showPower = value; }
        }
        private bool _showPower;

        public bool ShowValues {
            set { _showValues = value; }
        }

        private bool _showValues;

        public bool ShowErrors {
            set { _showErrors = value; }
        }
        private bool _showErrors;

        public bool ShowGrid {
            set { _showGrid = value; }
        }
        private bool _showGrid;

        public bool ShowWireBackground {
            set { _showWireBackground = value; }
        }
        private bool _showWireBackground;

        public bool ShowBackgroundImage  {
            set { _showBackgroundImage = value; }
        }
        private bool _showBackgroundImage;

        public bool IsEuroResistor {
            set { _isEuroResistor = value; }
        }
        private bool _isEuroResistor;

        public bool ShouldKeepConnected {
            set { _shouldKeepConnected = value; }
        }
        private bool _shouldKeepConnected;

        public int PowerBarValue {
            set { _powerBarValue = value; }
        }
        private int _powerBarValue;

        public bool ShouldAutoSetBandwidth {
            set { _shouldAutoSetBandwidth = value; }
        }
        private bool _shouldAutoSetBandwidth;

        private double _simTime;
        private double _simTimeStep;

        /// <summary>
        /// Starts false, so a freshly built simulator reports nothing pending until one of the
        /// list-editing methods sets it.
        /// </summary>
        private bool _needsAnalysis = false;

        /// <summary>
        /// This is used to prevent repeated calls to AnalyzeCircuit when no actual edits have been made
        /// </summary>
        public bool NeedsAnalysis {
            get {
                return _needsAnalysis;
            }
        }

        public double SimTime {
            get { return _simTime; }
            private set { _simTime = value; }
        }

        public double SimTimeStep {
            get { return _simTimeStep; }
            private set { _simTimeStep = value; }
        }

        private long _wallTimeEpoch;

        private double _lastWallTimeStep;

        /// <summary>
        /// Settable from outside but readable only inside this class.
        /// </summary>
        public bool KeepInRealTime {
            set;
            private get;
        }

        public long WallTimeEpoch {
            get { return _wallTimeEpoch; }
        }

        private int _gridSize;

        int gridMask;
        int gridRound;

        /// <summary>
        /// Spacing between grid points.
        /// </summary>
        public int GridSize {
            get { return _gridSize; }
            set {
                // The mask rounds down to a multiple of the grid only when value is a power of
                // two; for example 8 gives ~7, which clears the low three bits, and gridRound
                // becomes 8/2-1 = 3, just under half a step.
                gridMask = ~(value - 1);
                gridRound = value / 2 - 1;
                _gridSize = value;
            }
        }

        public event Action ThemeChanged;

        public event Action NameChanged;

        Theme _theme;

        public Theme Theme {
            set {
                // Theme.Current here is the static member on the Theme type, so the new theme
                // becomes the process-wide current one, not just this instance's.
                _theme = value;
                Theme.Current = value;
                // The arrow colours are rebuilt before ThemeChanged fires, so handlers already see
                // the array that uses the new background as its third entry.
                _currentArrowColors = new Color[] {
                    new Color(1.0f, 0.0f, 0.0f),
                    new Color(1.0f, 0.0f, 0.0f),
                    value.Background,
                    new Color(1.0f, 0.5f, 0.0f),
                    new Color(1.0f, 0.0f, 0.0f),
                };

                ThemeChanged?.Invoke();
            }
        }

        /// <summary>
        /// Five entries, rebuilt on every Theme assignment and null until the first one.
        /// </summary>
        Color[] _currentArrowColors;

        public event Action OnCanvasSizeChanged;

        Size _canvasSize;
        Rectangle _canvasBoundingBox;

        public Size CanvasSizeInPixels {
            get { return _canvasSize; }
            private set { _canvasSize = value; }
        }

        public const int MinCanvasSize = 128;

        public static int MaxCanvasSize = 0x40000;

        /// <summary>
        /// The boundary of the scratch area for creating new circuit elements
        /// </summary>
        public Rectangle CanvasBoundingBox => _canvasBoundingBox;

        /// <summary>
        /// The boundary of the circuit itself
        /// </summary>
        public Rectangle CircuitBoundingBox { get; private set; }

        private const int HINT_LC = 1;
        private const int HINT_RC = 2;
        private const int HINT_3DB_C = 3;
        private const int HINT_TWINT = 4;
        private const int HINT_3DB_L = 5;
        /// <summary>
        /// -1 lies outside the HINT_ codes 1 to 5, so it marks that no hint is selected.
        /// </summary>
        private int hintType = -1;
        private int hintItem1;
        private int hintItem2;

        /// <summary>
        /// The lock statements in this class take this object's monitor, not its reader or writer
        /// locks.
        /// </summary>
        private System.Threading.ReaderWriterLockSlim _listLock = new ReaderWriterLockSlim();

        /// <summary>
        /// List of circuit elements
        /// </summary>
        public List<CircuitElm> elmList;

        /// <summary>
        /// List of nodes in the circuit. The list is used during circuit analysis, which can change the nodes contents (by
        /// combining elements of the list), so it has to be protected.
        /// </summary>
        public CircuitNodeList UnsafeNodeList => nodeList;
        CircuitNodeList nodeList; // list of CircNodes present in circuit

        /// <summary>
        /// Nodes with elements that need current, including voltage sources, wires and transformers
        /// </summary>
        CircuitElm[] voltageSources;

        /// <summary>
        /// The largest current in any circuit element since the most recent circuit analysis
        /// </summary>
        public double MaxCurrent {
            get {
                // Yields 0 while nothing has been recorded since the last analysis.
                return _maxCurrentSinceAnalysis ?? 0;
            }
        }
        /// <summary>
        /// Nullable, so the absence of a recorded value can be told apart from a real zero current.
        /// </summary>
        double? _maxCurrentSinceAnalysis;

        /// <summary>
        /// The largest voltage across any circuit element since the most recent circuit analysis
        /// </summary>
        public double MaxVoltage => _maxVoltageSinceAnalysis;
        double _maxVoltageSinceAnalysis;

        /// <summary>
        /// Matrix storage is one-dimensional, which matches the double* matrix argument of the
        /// native LU functions declared below.
        /// </summary>
        double[] _circuitMatrix;
        double[] _circuitRightSide;
        double[] _origRightSide;
        double[] _origMatrix;

        RowInfo[] circuitRowInfo;
        int[] _circuitPermute;
        bool circuitNonLinear;
        int circuitMatrixSize;
        int circuitMatrixFullSize;
        bool circuitNeedsMap;

        const int resct = 6;

        bool _isPaused = false;

        bool _finalStopped = false;

        /// <summary>
        /// Only raises the flag; it stops nothing by itself.
        /// </summary>
        public void FinalStop() {
            _finalStopped = true;
        }

        public Action<double[]> GetCurrentAccel {
            set {
                _getCurrentAccel = value;
            }
        }

        public Func<int, AudioPlayer> NewAudioPlayer {
            set {
                _newAudioPlayer = value;
            }
        }

        public Func<int, IAudioRecorder> NewAudioRecorder {
            set {
                _newAudioRecorder = value;
            }
        }

        bool _hasError = false;

        /// <summary>
        /// True if a circuit error has been reported
        /// </summary>
        public bool HasError => _hasError;

        public event System.EventHandler<ErrorEventArgs> Error;

        /// <summary>
        /// Report an error that has the potential to cause lost data
        /// </summary>
        /// <param name="ex">The exception that caused the failure</param>
        public void ReportError(System.Exception ex) {
            // ex must not be null, because its Message is read directly; no element is attached to
            // the report.
            ReportError(ex.Message, null);
        }

        /// <summary>
        /// Report an error that has the potential to cause lost data
        /// </summary>
        /// <param name="s">The error message being reported</param>
        /// <param name="ce">The circuit element that's triggering the error</param>
        public void ReportError(string s, CircuitElm ce) {
            // Set before the event is raised, so the error is recorded even when nobody
            // subscribes.
            _hasError = true;

            if (Error != null) {
                Error(this, new ErrorEventArgs(s, ce));
            }
        }

        public event EventHandler Analyzed;

        public const string MuString = "u";
        public const string OhmString = "Ω";

        /// <summary>
        /// Static, so every CirSim instance, parent or child, shares one clipboard string.
        /// </summary>
        static string _clipboard;

        public int MarginSize => 200;

        static CircuitElmCtor[] dumpTypes;

        /// <summary>
        /// Changes the name of the CirSim's color theme
        /// </summary>
        public string ThemeName {
            set {
                // The comparison is exact and case-sensitive, and the first matching theme wins;
                // an unknown name throws and leaves the current theme unchanged.
                foreach (var theme in Themes.All) {
                    if (value == theme.Name) {
                        Theme = theme;
                        return;
                    }
                }

                throw new FormatException("CirSim.ThemeName: no theme named " + value);
            }
        }

        public void SetCanvasSize(double width, double height) {
            // The casts truncate toward zero, so 640.9 becomes 640, and no clamping to
            // MinCanvasSize or MaxCanvasSize happens here; the event fires only after both fields
            // are updated.
            _canvasSize = new Size((int)width, (int)height);
            _canvasBoundingBox = new Rectangle(0, 0, (int)width, (int)height);
            OnCanvasSizeChanged?.Invoke();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName) {
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a null dereference.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public string Clipboard {
            set {
                _clipboard = value;
            }
        }

        public void ClearClipboard() {
            _clipboard = null;
        }

        private Action<double[]> _getCurrentAccel;
        private Func<int, AudioPlayer> _newAudioPlayer;
        private Func<int, IAudioRecorder> _newAudioRecorder;

        public List<CircuitElm> NamedElements { get; private set; }

        private IImage _backImage;
        private object _background;

        public void DisableHardware() {}

        public void AddElement(CircuitElm element) {
            // The repository is told about the element before it is added to this simulator; with
            // no repository only the internal add runs.
            _repo?.AddElement(element);
            InternalAddElement(element);
        }

        public static bool UseLapack = false;

        /// <summary>
        /// "__Internal" asks the runtime to resolve these symbols from the running executable
        /// itself rather than from a separate library file.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "lu_factor_native")]
        private static extern unsafe int lu_factor_native(double* a, int n, int* ipvt, double* scaleFactors);

        [DllImport("__Internal", EntryPoint = "lu_solve_native")]
        private static extern unsafe void lu_solve_native(double* a, int n, int* ipvt, double* b);

        /// <summary>
        /// dgetrf_ and dgetrs_ follow the Fortran LAPACK calling form, so every argument, including
        /// sizes and the transpose flag, is passed by pointer.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "dgetrf_")]
        private static extern unsafe int dgetrf(int* m, int* n, double* a, int* lda, int* ipiv, int* info);

        [DllImport("__Internal", EntryPoint = "dgetrs_")]
        private static extern unsafe int dgetrs(byte* trans, int* n, int* nrhs, double* a, int* lda, int* ipiv, double* b, int* ldb, int* info);

        bool _isEditing = false;
        private string _beginEditDump;
        private string _editTitle;

        /// <summary>
        /// Captured once, in local-time ticks, when the type is first initialized.
        /// </summary>
        private static readonly long Epoch = DateTime.Now.Ticks;

        /// <summary>
        /// Each time-step limit is the reciprocal of a bandwidth limit: 1/4096 = 244.140625e-6,
        /// 1/256 = 3.90625e-3 and 1/2^48 ≈ 3.5527e-15, so the widest bandwidth pairs with the
        /// smallest step.
        /// </summary>
        public const double DefaultSimBandwidth = 4096;
        public const double DefaultSimTimeStep = 244.140625e-6;
        public const double MinSimBandwidth = 256;
        public const double MaxSimBandwidth = 281.474976710656e12;
        public const double MinSimTimeStep = 3.552713678800501e-15;
        public const double MaxSimTimeStep = 3.90625e-3;

        private bool _failedToConverge = false;
        private bool _converged = false;

        private long _startMillis;

        private double _bsTime = 0;
        private long _startBsMillis;
        private int _overwhelmedCount = 0;
        private int _subIterations = 0;

        public double SimSpeed {
            get {
                // Divides simulated seconds by _lastWallTimeStep; while that field is still zero,
                // double division gives Infinity, or NaN when SimTime is also zero, rather than
                // throwing.
                return SimTime / SimWallTime;
            }
        }

        /// <summary>
        /// Elapsed 100 ns ticks since _wallTimeEpoch, based on local time, so a change to the
        /// system clock shifts it.
        /// </summary>
        private double NowWallTime => DateTime.Now.Ticks - _wallTimeEpoch;
        private double SimWallTime => _lastWallTimeStep;

        public void SetSimTimeToNow() {
            // Moves the epoch back by SimTime so that NowWallTime equals SimTime at this moment.
            // SimTime is in seconds and is turned into ticks of 100 ns, the scale of NowWallTime.
            _wallTimeEpoch = DateTime.Now.Ticks - (long)(SimTime * TimeSpan.TicksPerSecond);
        }

        private void UnregisterScope(Scope scope) {
            _scopeList.Remove(scope);
        }

        public Scope ActiveScope => _activeScope;
        Scope _activeScope;

        private delegate CircuitElm CircuitElmCtor(CirSim sim, int x, int y, int x2, int y2, int f, StringTokenizer st);

        enum ExpandSelectionMode {
            WireNode,
            Column,
            Row,
            Attached,
            All,
            None
        }
        
        /// <summary>
        /// Identifies what was hit: an element and optionally one of its points or posts.
        /// </summary>
        public class Hit {
            public CircuitElm Element;
            public int? Point;
            public int? Post;

            public CircuitPoint CurrentCircuitPoint {
                get {
                    // Point takes precedence over Post when both are set, and null is returned
                    // when neither is; Element must be non-null whenever either index is set.
                    if (Point.HasValue) {
                        return Element.GetPost(Point.Value);
                    }

                    if (Post.HasValue) {
                        return Element.Posts[Post.Value];
                    }

                    return null;
                }
            }
        }

        long _lastDotsUpdatedTime = 0;
        double _timeElapsedSinceDotsUpdated;
        object _drawUnconvergedEntity = null;
        object _badNodes = null;

        bool _needsScopeHighlights = false;

        Dictionary<PostRef, Connections> _selKeepConnected;

        class PostKeepConnected {
            public PostRef Post;
            public AutoRoute AutoRoute;
        }

        List<PostKeepConnected> _postsKeepConnected;

        partial class AutoRouteComparer : IComparer<AutoRoute> {
            public bool Reverse;
        }

        List<AutoRoute> _selKeepConnectedAutoRoutes;

        int _moveNumber;
        int _moveDx;
        int _moveDy;

        class WireSplit {
            public WireElm Wire;
        }

        partial class FindPathInfo {
            private int _endNodeIndex;
            private CircuitElm _startElm;
            private FindPathType _type;
            private CircuitNodeList _nodeList;
            private bool[] _used;
            private int[] _result;
        }

        enum FindPathType {
            INDUCT = 1,
            VOLTAGE = 2,
            SHORT = 3,
            CAP_V = 4
        }

        public List<CircuitElm> GhostElements { get; private set; }
        public PointF GhostElementsOffset { get; private set; }

        private void SelectAutoRouted() {
            // Wires with an AutoRoute are selected and all other wires are deselected; non-wire
            // elements keep their selection.
            foreach (var wire in elmList.OfType<WireElm>()) {
                wire.SetSelected(wire.AutoRoute != null);
            }
        }

        private void CommitAutoRouted() {
            foreach (var wire in elmList.OfType<WireElm>()) {
                // Clearing AutoRoute turns these into ordinary wires, so SelectAutoRouted and
                // DeleteAutoRouted no longer pick them up.
                wire.AutoRoute = null;
            }
        }

        private void DeleteAutoRouted() {
            elmList.RemoveAll(ce => ce is WireElm w && w.AutoRoute != null);
        }

        /// <summary>
        /// Delete auto-routed elements.
        /// </summary>
        /// <param name="pub"></param>
        public void DeleteAutoRouted(bool pub) {
            // pub decides whether this call takes the _listLock monitor itself; monitors are
            // reentrant, so a caller already holding it can pass either value, and both branches
            // mark the circuit for analysis.
            if (pub) {
                lock (_listLock) {
                    DeleteAutoRouted();
                    _needsAnalysis = true;
                }
            } else {
                DeleteAutoRouted();
                _needsAnalysis = true;
            }
        }

        public void CleanupWiring() {
            AtomicAction action = null;
            // An AtomicAction is used only when one is registered; it is started and given the
            // element list before any change is made, so it sees the wiring as it was.
            SimpleDependencies.Instance.Optional<AtomicAction>(atomicAction => {
                action = atomicAction;
                atomicAction.BeginAction("Cleanup Wiring");
                atomicAction.Include(elmList);
            });
            lock (_listLock) {
                // Zero-length elements go first, so the splitting and merging steps never handle
                // degenerate wires.
                RemoveZeroLengthElements();
                SplitWiresOverPosts();
                MergeColinearWires();
                _needsAnalysis = true;
            }

            // The action is closed only when one was started; EndAction still runs when there is
            // no repository, and its result is then discarded.
            if (action != null) {
                _repo?.Register(action.EndAction());
            }
        }

        /// <summary>
        /// This removes elements with the same pair of adjacent points from element list. 
        /// </summary>
        private void RemoveZeroLengthElements() {
            // remove 0-length elements
            for (int i = elmList.Count - 1; i >= 0; i--) {
                var ce = elmList[i];
                // Only elements whose two end points coincide are removed, for example one running
                // from (40,40) to (40,40).
                if (ce.X == ce.X2 && ce.Y == ce.Y2) {
                    // The element is detached from the scopes before it leaves the list, so no
                    // scope keeps displaying a removed element.
                    RemoveFromScopes(ce);
                    elmList.RemoveAt(i);
                }
            }
        }

        public void ReadDump(string text, bool retain, bool loadScopes = true) {
            // Wraps the text in a StringReader and forwards it to the reader overload; scopes are
            // loaded unless the caller passes false.
            ReadDump(new StringReader(text), retain, loadScopes);
        }
    }
}
