using System;
using System.Collections.Generic;
using System.Linq;
using Circuit.Elements;

namespace Circuit {
    /// <summary>
    /// Stepping the circuit in time, and the element list.
    /// </summary>
    public partial class CirSim {
        public bool NeedsAudioRestart { get; set; }

        /// <summary>
        /// The largest bandwidth an element asked for in this step.
        /// </summary>
        public double NeededBandwidth { get; set; }

        /// <summary>
        /// Wall time, in ticks, at which the last run of steps ended.
        /// </summary>
        public long LastFrameTime { get; private set; }

        /// <summary>
        /// Longest a run of steps goes on before RunCircuitIfNeeded returns.
        /// </summary>
        const long FrameTicks = 20 * TimeSpan.TicksPerMillisecond;

        const int SubIterationLimit = 5000;

        public CirSim() {
            elmList = new List<CircuitElm>();
            _scopeList = new List<Scope>();
            NamedElements = new List<CircuitElm>();
            random = new Random();
            _simTimeStep = DefaultSimTimeStep;
            _wallTimeEpoch = DateTime.Now.Ticks;
            GridSize = 16;
            // Ten inches square at 160 pixels an inch; analysis grows it to hold the circuit.
            SetCanvasSize(1600, 1600);
        }

        public double Time => SimTime;

        public double timeStep {
            get { return _simTimeStep; }
            set { _simTimeStep = value; }
        }

        public IEnumerable<CircuitElm> Elms => elmList;

        public IList<Scope> Scopes => ScopeCollectionOf(_scopeList);

        public bool converged {
            get { return _converged; }
            set { _converged = value; }
        }

        public Random Random => random;

        void InternalAddElement(CircuitElm element) {
            lock (_listLock) {
                element.Circuit = this;
                element.allocNodes();
                element.UpdatePoints();
                elmList.Add(element);
                needAnalyze();
            }
        }

        public void RemoveFromScopes(CircuitElm element) {
            foreach (var scope in _scopeList) {
                scope.RemoveElement(element);
            }
        }

        /// <summary>
        /// Analyses the circuit when it changed, then runs time steps for up to one frame (in real
        /// time, only until SimTime catches up with the wall clock).
        /// </summary>
        public void RunCircuitIfNeeded() {
            lock (_listLock) {
                RunQueued();
                if (_needsAnalysis) {
                    analyzing = true;
                    analyzeCircuit();
                    analyzing = false;
                    SetSimTimeToNow();
                }
                long start = DateTime.Now.Ticks;
                if (!_isPaused && !_finalStopped && stopMessage == null && circuitMatrixSize > 0) {
                    while (runStep()) {
                        long now = DateTime.Now.Ticks;
                        if (now - start >= FrameTicks) {
                            break;
                        }
                        if (KeepInRealTime && SimTime >= NowWallTime / TimeSpan.TicksPerSecond) {
                            break;
                        }
                    }
                }
                LastFrameTime = DateTime.Now.Ticks;
                _lastWallTimeStep = (LastFrameTime - start) / (double)TimeSpan.TicksPerSecond;
            }
        }

        /// <summary>
        /// One time step: startIteration, then doStep and a solve until the non-linear elements
        /// converge, then the node voltages and source currents go to the elements.
        /// </summary>
        bool runStep() {
            int n = circuitMatrixSize;
            NeededBandwidth = 0;
            foreach (var ce in elmList) {
                ce.startIteration();
            }
            int subiter;
            for (subiter = 0; subiter != SubIterationLimit; subiter++) {
                _converged = true;
                _subIterations = subiter;
                Array.Copy(_origRightSide, _circuitRightSide, n);
                if (circuitNonLinear) {
                    Array.Copy(_origMatrix, _circuitMatrix, n * n);
                }
                foreach (var ce in elmList) {
                    ce.doStep();
                }
                if (stopMessage != null) {
                    return false;
                }
                if (circuitNonLinear) {
                    if (_converged && subiter > 0) {
                        break;
                    }
                    if (!lu_factor(_circuitMatrix, n, _circuitPermute)) {
                        stop("Singular matrix!", null);
                        return false;
                    }
                }
                lu_solve(_circuitMatrix, n, _circuitPermute, _circuitRightSide);
                for (int j = 0; j != n; j++) {
                    double res = _circuitRightSide[j];
                    if (double.IsNaN(res) || double.IsInfinity(res)) {
                        stop("Singular matrix!", null);
                        return false;
                    }
                    if (j < _nodeCount - 1) {
                        foreach (var link in nodeList[j + 1].links) {
                            link.elm.setNodeVoltage(link.num, res);
                        }
                    } else {
                        int vs = j - (_nodeCount - 1);
                        voltageSources[vs].setCurrent(vs, res);
                    }
                }
                if (!circuitNonLinear) {
                    break;
                }
            }
            if (subiter == SubIterationLimit) {
                _failedToConverge = true;
                stop("Convergence failed!", null);
                return false;
            }
            SimTime += _simTimeStep;
            foreach (var ce in elmList) {
                _maxCurrentSinceAnalysis = Math.Max(_maxCurrentSinceAnalysis ?? 0, Math.Abs(ce.getCurrent() ?? 0));
                foreach (var v in ce.Volts) {
                    _maxVoltageSinceAnalysis = Math.Max(_maxVoltageSinceAnalysis, Math.Abs(v));
                }
            }
            foreach (var scope in _scopeList.ToArray()) {
                scope.StartIteration(this);
            }
            return true;
        }
    }
}
