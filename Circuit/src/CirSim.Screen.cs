using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Circuit.Elements;
using CrossGraphics;
using Color = CrossGraphics.Color;

namespace Circuit {
    /// <summary>
    /// The toolbar actions the circuit offers for a selection.
    /// </summary>
    public enum ElementActions {
        Add,
        Wire,
        Scope,
        Meter
    }

    /// <summary>
    /// How elements are drawn on the circuit's surface.
    /// </summary>
    public class CircuitSurfaceStyle {
        public float LineWidth { get; set; } = 1;
        public Color SelectColor => CircuitElm.CaController.SelectColorStatic;
    }

    /// <summary>
    /// An element with transistor junctions (collector and emitter counts).
    /// </summary>
    public abstract class JunctionElm : CircuitElm {
        public int TransC;
        public int TransE;
    }

    /// <summary>
    /// What the main screen asks of the circuit: the element under the finger, the selection and edits.
    /// </summary>
    public partial class CirSim {
        public CircuitElm mouseElm;

        public CircuitElm mouseElmRef {
            get { return mouseElm; }
            set { mouseElm = value; }
        }

        public CircuitElm getMouseElm() => mouseElm;

        public CircuitElm menuElm;
        public CircuitElm dragElm;
        public float menuClientX, menuClientY;
        public float SidebarEndX;
        public bool DrawBackground = true;
        public Multimeter mout;

        public List<CircuitElm> selectedElements = new List<CircuitElm>();

        public IEnumerable<CircuitElm> Selection => selectedElements.Count > 0 ? selectedElements : (mouseElm != null ? new[] { mouseElm } : new CircuitElm[0]);

        public CircuitSurfaceStyle CircuitSurface { get; } = new CircuitSurfaceStyle();

        /// <summary>
        /// Canvas size at 160 pixels an inch.
        /// </summary>
        public SizeF canvasSizeInInches => new SizeF(_canvasSize.Width / 160f, _canvasSize.Height / 160f);

        /// <summary>
        /// True while the circuit is being analysed.
        /// </summary>
        public bool analyzing { get; private set; }

        public event Action circuitThemeChanged {
            add { ThemeChanged += value; }
            remove { ThemeChanged -= value; }
        }

        public event Action circuitCanvasSizeChanged {
            add { OnCanvasSizeChanged += value; }
            remove { OnCanvasSizeChanged -= value; }
        }

        /// <summary>
        /// Raised when the circuit wants to be drawn again.
        /// </summary>
        public event Action Repainted;

        public void repaint() {
            Repainted?.Invoke();
        }

        /// <summary>
        /// Raised when an element's editor should open.
        /// </summary>
        public event Action<CircuitElm> ElementEditRequested;

        public void RequestElementEdit(CircuitElm element) {
            ElementEditRequested?.Invoke(element);
        }

        public IEnumerable<CanvasContent> GetAuxElements() => Enumerable.Empty<CanvasContent>();

        public IEnumerable<JunctionElm> GetJunctions() => elmList.OfType<JunctionElm>().ToList();

        readonly ConcurrentQueue<Action> _queued = new ConcurrentQueue<Action>();

        /// <summary>
        /// Runs the action on the simulation's side, before its next steps.
        /// </summary>
        public void Queue(Action action) {
            _queued.Enqueue(action);
        }

        /// <summary>
        /// Runs an edit from the main thread under the list lock, so it never lands in the middle of a step.
        /// </summary>
        public void Edit(Action action) {
            lock (_listLock) {
                action();
            }
        }

        void RunQueued() {
            Action action;
            while (_queued.TryDequeue(out action)) {
                action();
            }
        }

        public void ResetAction() {
            dragElm = null;
            menuElm = null;
        }

        readonly Stack<string> _undoStack = new Stack<string>();

        /// <summary>
        /// Remembers the circuit as it is now, so doUndo can return to it; a change since the last
        /// mark is saved to the repository as a revision.
        /// </summary>
        public void setCircuitUndoMark() {
            var dump = DumpCircuit();
            if (_undoStack.Count > 0 && _undoStack.Peek() == dump) {
                return;
            }
            if (_undoStack.Count > 0) {
                _repo?.Save(_editTitle ?? "Edit", _undoStack.Peek(), dump);
            }
            _undoStack.Push(dump);
        }

        public bool canUndo() => _undoStack.Count > 1 || (_undoStack.Count == 1 && _undoStack.Peek() != DumpCircuit());

        /// <summary>
        /// Returns the circuit to the last mark that differs from it now.
        /// </summary>
        public void doUndo() {
            var current = DumpCircuit();
            while (_undoStack.Count > 0) {
                var dump = _undoStack.Pop();
                if (dump != current) {
                    int selected = elmList.IndexOf(mouseElm);
                    var indexes = selectedElements.Select(e => elmList.IndexOf(e)).ToList();
                    ReadDump(dump, false);
                    mouseElm = selected >= 0 && selected < elmList.Count ? elmList[selected] : null;
                    selectedElements = indexes.Where(i => i >= 0 && i < elmList.Count).Select(i => elmList[i]).ToList();
                    _undoStack.Push(dump);
                    return;
                }
            }
        }

        public string Available(ElementActions action) => action.ToString();

        /// <summary>
        /// The actions offered for the selection, each with its menu items: Add always; Wire, Scope
        /// and Meter for a selected element.
        /// </summary>
        public ILookup<string, string> GetActionsForElements(IEnumerable<CircuitElm> selection) {
            var items = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(Available(ElementActions.Add), "Add") };
            foreach (var elm in selection.Take(1)) {
                items.Add(new KeyValuePair<string, string>(Available(ElementActions.Wire), "Wire"));
                items.Add(new KeyValuePair<string, string>(Available(ElementActions.Scope), "Scope"));
                items.Add(new KeyValuePair<string, string>(Available(ElementActions.Meter), "Meter"));
            }
            return items.ToLookup(kv => kv.Key, kv => kv.Value);
        }

        public void drawCircuit(IGraphics g) {
            drawBackgroundAndGrid(g);
            CircuitElm[] elms;
            lock (_listLock) {
                elms = elmList.ToArray();
            }
            foreach (var elm in elms) {
                elm.Draw(g);
            }
        }

        /// <summary>
        /// Draws the stop message, if any, at the top left.
        /// </summary>
        public void drawInfoText(IGraphics g) {
            if (stopMessage != null) {
                g.DrawText(stopMessage, 10, 20);
            }
        }

        /// <summary>
        /// Draws a frame around each selected element.
        /// </summary>
        public void handleSelect(IGraphics g) {
            foreach (var elm in Selection) {
                var b = elm.BoundingBox;
                g.DrawPolyline(CircuitElm.CaController.SelectColorStatic, new float[] { b.Left, b.Top, b.Right, b.Top, b.Right, b.Bottom, b.Left, b.Bottom, b.Left, b.Top });
            }
        }

        /// <summary>
        /// Draws the readings of the element under the finger beside it.
        /// </summary>
        public void DrawTooltips(IGraphics g) {
            if (mouseElm == null) {
                return;
            }
            var info = new string[CircuitElm.InfoCount];
            mouseElm.getInfo(info);
            var b = mouseElm.BoundingBox;
            float y = b.Bottom + 14;
            foreach (var line in info.Where(l => l != null)) {
                g.DrawText(line, b.Left, y);
                y += 14;
            }
        }

        public bool IsVoltageMode => _showVoltage;

        /// <summary>
        /// The elements a touch operates: every element of the circuit.
        /// </summary>
        public IEnumerable<CircuitElm> ActiveElements => elmList;

        /// <summary>
        /// An edit changed the circuit: it is analysed again before the next step.
        /// </summary>
        public void MarkChanged() {
            needAnalyze();
            setCircuitUndoMark();
            OnPropertyChanged("Circuit");
        }

        partial class AutoRouteComparer {
            /// <summary>
            /// Shorter routes first, or longer first when Reverse.
            /// </summary>
            public int Compare(AutoRoute a, AutoRoute b) {
                int c = a.Length.CompareTo(b.Length);
                return Reverse ? -c : c;
            }
        }
    }
}
