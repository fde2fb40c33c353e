using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Circuit.Elements;

namespace Circuit {
    /// <summary>
    /// Analysis: nodes from the elements' posts, voltage sources numbered, the matrix stamped by
    /// each element and factored; and the stamp calls the elements make.
    /// </summary>
    public partial class CirSim {
        /// <summary>
        /// True while the circuit is analysed and stepped; the stop button turns it off (with
        /// setStopped), and so does an error.
        /// </summary>
        public bool analyzeFlag = true;

        public string stopMessage;
        public CircuitElm stopElm;

        /// <summary>
        /// True while a DC operating point is being worked out (noise sources stamp 0 V then).
        /// </summary>
        public bool IsDCAnalysis { get; set; }

        int _nodeCount;

        public void needAnalyze() {
            _needsAnalysis = true;
        }

        /// <summary>
        /// Stops the simulation with a message and reports it through ReportError and Error.
        /// </summary>
        public void stop(string message, CircuitElm ce) {
            stopMessage = message;
            stopElm = ce;
            circuitMatrixSize = 0;
            setStopped(true);
            analyzeFlag = false;
            ReportError(message, ce);
        }

        public void setStopped(bool stopped) {
            _isPaused = stopped;
            if (!stopped && stopMessage != null) {
                // Running again after an error starts with a new analysis.
                _needsAnalysis = true;
            }
            if (!stopped) {
                // Real time carries on from the present SimTime, not from when the circuit stopped.
                SetSimTimeToNow();
            }
        }

        void analyzeCircuit() {
            _needsAnalysis = false;
            stopMessage = null;
            stopElm = null;
            _failedToConverge = false;
            _maxCurrentSinceAnalysis = null;
            _maxVoltageSinceAnalysis = 0;
            nodeList = new CircuitNodeList();
            circuitMatrixSize = 0;
            if (elmList.Count == 0) {
                return;
            }

            // Posts follow the elements' present end points.
            foreach (var ce in elmList) {
                ce.UpdatePoints();
            }

            // The circuit's extent; the canvas grows to hold it with a margin.
            var box = Rectangle.FromLTRB(elmList.Min(ce => Math.Min(ce.X, ce.X2)), elmList.Min(ce => Math.Min(ce.Y, ce.Y2)),
                elmList.Max(ce => Math.Max(ce.X, ce.X2)), elmList.Max(ce => Math.Max(ce.Y, ce.Y2)));
            CircuitBoundingBox = box;
            if (box.Right + MarginSize > _canvasSize.Width || box.Bottom + MarginSize > _canvasSize.Height) {
                SetCanvasSize(Math.Min(MaxCanvasSize, Math.Max(MinCanvasSize, Math.Max(box.Right + MarginSize, _canvasSize.Width))),
                    Math.Min(MaxCanvasSize, Math.Max(MinCanvasSize, Math.Max(box.Bottom + MarginSize, _canvasSize.Height))));
            }

            // Node 0 is ground: the ground of a rail when there is one, otherwise post 0 of the
            // first voltage source, otherwise post 0 of the first element that has posts.
            bool gotGround = elmList.Any(ce => Enumerable.Range(0, ce.getPostCount()).Any(ce.hasGroundConnection));
            var ground = new CircuitNode { X = int.MinValue, Y = int.MinValue };
            var volt = elmList.FirstOrDefault(ce => ce is VoltageElm && ce.getPostCount() == 2) ?? elmList.FirstOrDefault(ce => ce.getPostCount() > 0);
            gotGround |= volt == null;
            if (!gotGround) {
                var p = volt.GetPost(0);
                ground.X = p.X;
                ground.Y = p.Y;
            }
            nodeList.Add(ground);
            var nodeAt = new Dictionary<(int, int), int>();
            if (!gotGround) {
                nodeAt[(ground.X, ground.Y)] = 0;
            }

            int vscount = 0;
            foreach (var ce in elmList) {
                ce.allocNodes();
                int posts = ce.getPostCount();
                for (int j = 0; j != posts; j++) {
                    var pt = ce.GetPost(j);
                    int k;
                    if (!nodeAt.TryGetValue((pt.X, pt.Y), out k)) {
                        k = nodeList.Count;
                        nodeList.Add(new CircuitNode { X = pt.X, Y = pt.Y });
                        nodeAt[(pt.X, pt.Y)] = k;
                    }
                    nodeList[k].links.Add(new CircuitNodeLink { num = j, elm = ce });
                    ce.setNode(j, k);
                }
                for (int j = 0; j != ce.getInternalNodeCount(); j++) {
                    var node = new CircuitNode { @internal = true };
                    node.links.Add(new CircuitNodeLink { num = posts + j, elm = ce });
                    ce.setNode(posts + j, nodeList.Count);
                    nodeList.Add(node);
                }
                vscount += ce.getVoltageSourceCount();
            }
            _nodeCount = nodeList.Count;

            voltageSources = new CircuitElm[vscount];
            vscount = 0;
            foreach (var ce in elmList) {
                for (int j = 0; j != ce.getVoltageSourceCount(); j++) {
                    voltageSources[vscount] = ce;
                    ce.setVoltageSource(j, vscount++);
                }
            }

            int n = _nodeCount - 1 + vscount;
            circuitMatrixSize = circuitMatrixFullSize = n;
            circuitNeedsMap = false;
            _circuitMatrix = new double[n * n];
            _circuitRightSide = new double[n];
            _origMatrix = new double[n * n];
            _origRightSide = new double[n];
            _circuitPermute = new int[n];
            circuitRowInfo = new RowInfo[n];
            for (int i = 0; i != n; i++) {
                circuitRowInfo[i] = new RowInfo();
            }

            foreach (var ce in elmList) {
                ce.stamp();
            }

            ConnectFloatingNodes();

            // A loop of voltage sources and wires has no solution.
            foreach (var ce in elmList) {
                if (ce is VoltageElm || ce.IsWire) {
                    var t = TerminalNodes(ce);
                    if (t.Length == 2 && new FindPathInfo(FindPathType.VOLTAGE, ce, t[1], nodeList, elmList).FindPath(t[0])) {
                        stop("Voltage source/wire loop with no resistance!", ce);
                        return;
                    }
                }
            }

            circuitNonLinear = elmList.Any(ce => ce.nonLinear()) || circuitRowInfo.Any(ri => ri.lsChanges);
            Array.Copy(_circuitMatrix, _origMatrix, _circuitMatrix.Length);
            Array.Copy(_circuitRightSide, _origRightSide, n);

            if (!circuitNonLinear && !lu_factor(_circuitMatrix, n, _circuitPermute)) {
                stop("Singular matrix!", null);
                return;
            }

            foreach (var link in nodeList[0].links) {
                link.elm.setNodeVoltage(link.num, 0);
            }
            Analyzed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A node with no path to ground gets a large resistor to ground, so the matrix stays solvable.
        /// </summary>
        void ConnectFloatingNodes() {
            var closure = new bool[_nodeCount];
            closure[0] = true;
            bool changed = true;
            while (changed) {
                changed = false;
                foreach (var ce in elmList) {
                    int posts = ce.getPostCount();
                    for (int j = 0; j != posts; j++) {
                        if (!closure[ce.Nodes[j]]) {
                            if (ce.hasGroundConnection(j)) {
                                closure[ce.Nodes[j]] = changed = true;
                            }
                            continue;
                        }
                        for (int k = 0; k != posts; k++) {
                            if (j != k && !closure[ce.Nodes[k]] && ce.getConnection(j, k)) {
                                closure[ce.Nodes[k]] = changed = true;
                            }
                        }
                    }
                }
                if (changed) {
                    continue;
                }
                for (int i = 0; i != _nodeCount; i++) {
                    if (!closure[i] && !nodeList[i].@internal) {
                        stampResistor(0, i, 1e8);
                        closure[i] = changed = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The nodes a two-terminal source sits between; a rail sits between ground and its post.
        /// </summary>
        static int[] TerminalNodes(CircuitElm ce) {
            if (ce.getPostCount() == 1 && ce.hasGroundConnection(0)) {
                return new[] { 0, ce.Nodes[0] };
            }
            return ce.Nodes.Take(ce.getPostCount()).ToArray();
        }

        partial class FindPathInfo {
            readonly IEnumerable<CircuitElm> _elms;

            public FindPathInfo(FindPathType type, CircuitElm startElm, int endNodeIndex, CircuitNodeList nodeList, IEnumerable<CircuitElm> elms) {
                _type = type;
                _startElm = startElm;
                _endNodeIndex = endNodeIndex;
                _nodeList = nodeList;
                _elms = elms;
                _used = new bool[nodeList.Count];
            }

            /// <summary>
            /// True when node n1 reaches the end node through other elements of the path's type.
            /// </summary>
            public bool FindPath(int n1) {
                if (n1 == _endNodeIndex) {
                    return true;
                }
                if (_used[n1]) {
                    return false;
                }
                _used[n1] = true;
                foreach (var ce in _elms) {
                    if (ce == _startElm) {
                        continue;
                    }
                    if (_type == FindPathType.VOLTAGE && !(ce is VoltageElm || ce.IsWire)) {
                        continue;
                    }
                    var t = TerminalNodes(ce);
                    for (int j = 0; j != t.Length; j++) {
                        if (t[j] != n1) {
                            continue;
                        }
                        for (int k = 0; k != t.Length; k++) {
                            if (j != k && FindPath(t[k])) {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        #region Stamps

        int VoltageSourceRow(int vs) => _nodeCount + vs;

        /// <summary>
        /// Adds x at row i, column j; rows and columns are node numbers (ground, 0, has none) and
        /// then one per voltage source.
        /// </summary>
        public void stampMatrix(int i, int j, double x) {
            if (i > 0 && j > 0) {
                _circuitMatrix[(i - 1) * circuitMatrixSize + j - 1] += x;
            }
        }

        public void stampRightSide(int i, double x) {
            if (i > 0) {
                _circuitRightSide[i - 1] += x;
            }
        }

        /// <summary>
        /// Marks row i's right side as changing on every step.
        /// </summary>
        public void stampRightSide(int i) {
            if (i > 0) {
                circuitRowInfo[i - 1].rsChanges = true;
            }
        }

        /// <summary>
        /// Marks row i's left side as changing on every step, so the matrix is factored each step.
        /// </summary>
        public void stampNonLinear(int i) {
            if (i > 0) {
                circuitRowInfo[i - 1].lsChanges = true;
            }
        }

        /// <summary>
        /// A voltage source of v volts from n1 (minus) to n2 (plus).
        /// </summary>
        public void stampVoltageSource(int n1, int n2, int vs, double v) {
            int vn = VoltageSourceRow(vs);
            stampMatrix(vn, n1, -1);
            stampMatrix(vn, n2, 1);
            stampRightSide(vn, v);
            stampMatrix(n1, vn, 1);
            stampMatrix(n2, vn, -1);
        }

        /// <summary>
        /// A voltage source whose value UpdateVoltageSource sets on every step.
        /// </summary>
        public void stampVoltageSource(int n1, int n2, int vs) {
            stampVoltageSource(n1, n2, vs, 0);
            stampRightSide(VoltageSourceRow(vs));
        }

        public void StampVoltageSource(int n1, int n2, int vs, double v) => stampVoltageSource(n1, n2, vs, v);

        public void StampVoltageSource(int n1, int n2, int vs) => stampVoltageSource(n1, n2, vs);

        public void UpdateVoltageSource(int n1, int n2, int vs, double v) => UpdateVoltageSource(vs, v);

        public void UpdateVoltageSource(int vs, double v) {
            _circuitRightSide[VoltageSourceRow(vs) - 1] = v;
        }

        public void stampResistor(int n1, int n2, double r) {
            stampConductance(n1, n2, 1 / r);
        }

        public void stampConductance(int n1, int n2, double g) {
            stampMatrix(n1, n1, g);
            stampMatrix(n2, n2, g);
            stampMatrix(n1, n2, -g);
            stampMatrix(n2, n1, -g);
        }

        /// <summary>
        /// A current source of i amperes flowing from n1 through the source to n2.
        /// </summary>
        public void stampCurrentSource(int n1, int n2, double i) {
            stampRightSide(n1, -i);
            stampRightSide(n2, i);
        }

        #endregion

        #region LU

        /// <summary>
        /// Factors the n by n row-major matrix a in place with partial pivoting; false when singular.
        /// </summary>
        static bool lu_factor(double[] a, int n, int[] ipvt) {
            for (int i = 0; i != n; i++) {
                ipvt[i] = i;
            }
            for (int k = 0; k != n; k++) {
                int p = k;
                double largest = Math.Abs(a[k * n + k]);
                for (int i = k + 1; i != n; i++) {
                    double v = Math.Abs(a[i * n + k]);
                    if (v > largest) {
                        largest = v;
                        p = i;
                    }
                }
                if (largest == 0 || double.IsNaN(largest)) {
                    return false;
                }
                if (p != k) {
                    for (int j = 0; j != n; j++) {
                        double t = a[p * n + j];
                        a[p * n + j] = a[k * n + j];
                        a[k * n + j] = t;
                    }
                    int ti = ipvt[p];
                    ipvt[p] = ipvt[k];
                    ipvt[k] = ti;
                }
                double pivot = a[k * n + k];
                for (int i = k + 1; i != n; i++) {
                    double f = a[i * n + k] /= pivot;
                    if (f != 0) {
                        for (int j = k + 1; j != n; j++) {
                            a[i * n + j] -= f * a[k * n + j];
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Solves the factored system for the right side b, in place.
        /// </summary>
        static void lu_solve(double[] a, int n, int[] ipvt, double[] b) {
            var y = new double[n];
            for (int i = 0; i != n; i++) {
                double s = b[ipvt[i]];
                for (int j = 0; j != i; j++) {
                    s -= a[i * n + j] * y[j];
                }
                y[i] = s;
            }
            for (int i = n - 1; i >= 0; i--) {
                double s = y[i];
                for (int j = i + 1; j != n; j++) {
                    s -= a[i * n + j] * b[j];
                }
                b[i] = s / a[i * n + i];
            }
        }

        #endregion
    }
}
