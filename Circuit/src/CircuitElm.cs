using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Circuit.Elements;
using CrossGraphics;
using Color = CrossGraphics.Color;

namespace Circuit {
    /// <summary>
    /// Base of every circuit element: its end points and geometry, its nodes, voltages and current,
    /// its dump line, and the helpers its stamp and draw use.
    /// </summary>
    public abstract partial class CircuitElm {
        /// <summary>
        /// The circuit elements made with the parameterless constructor belong to.
        /// </summary>
        static CirSim _currentCircuit;

        public static void SetCircuit(CirSim circuit) {
            _currentCircuit = circuit;
        }

        /// <summary>
        /// Number of reading lines getInfo may fill.
        /// </summary>
        public const int InfoCount = 10;

        public const string ohmString = CirSim.OhmString;

        protected CirSim sim;
        protected CirSim circuitBase => sim;
        public CirSim Circuit { get { return sim; } set { sim = value; } }
        protected CirSim nodeMatrix => sim;

        protected internal int x, y, x2, y2, flags;
        protected int _flags => flags;

        public int X { get { return x; } set { x = value; } }
        public int Y { get { return y; } set { y = value; } }
        public int X2 { get { return x2; } set { x2 = value; } }
        public int Y2 { get { return y2; } set { y2 = value; } }
        public int Flags { get { return flags; } set { flags = value; } }

        protected int[] nodes;
        protected double[] volts;
        protected double[] _volts => volts;
        protected double current;
        protected double _curcount;
        protected int voltSource;

        public int VoltSource => voltSource;
        public int Node1 => nodes[0];
        public int Node2 => nodes[1];
        public int[] Nodes => nodes;
        public double[] Volts => volts;

        protected CircuitElm() : this(_currentCircuit, 0, 0, 0, 0, 0) {
        }

        protected CircuitElm(CirSim circuit, int xa, int ya, int xb, int yb, int f) {
            sim = circuit;
            x = xa;
            y = ya;
            x2 = xb;
            y2 = yb;
            flags = f;
            allocNodes();
        }

        /// <summary>
        /// Sizes nodes and volts for the posts and internal nodes; called again when the count changed.
        /// </summary>
        public void allocNodes() {
            int n = getPostCount() + getInternalNodeCount();
            if (nodes == null || nodes.Length != n) {
                nodes = new int[n];
                volts = new double[n];
            }
        }

        #region Simulation

        public virtual int getPostCount() => 2;
        public virtual int getVoltageSourceCount() => 0;
        public virtual int getInternalNodeCount() => 0;
        public virtual bool nonLinear() => false;

        /// <summary>
        /// True when current can flow between posts n1 and n2 inside the element.
        /// </summary>
        public virtual bool getConnection(int n1, int n2) => true;

        /// <summary>
        /// True when post n is tied to ground inside the element (a rail).
        /// </summary>
        public virtual bool hasGroundConnection(int n) => false;

        public virtual void setNode(int p, int n) {
            nodes[p] = n;
        }

        public virtual void setVoltageSource(int n, int v) {
            voltSource = v;
        }

        public virtual void setNodeVoltage(int n, double c) {
            volts[n] = c;
            calculateCurrent();
        }

        /// <summary>
        /// Takes the solved current of voltage source vs (the wire and source currents).
        /// </summary>
        public virtual void setCurrent(int vs, double c) {
            current = c;
        }

        public virtual void stamp() {
            // An element without connections of its own (a probe) adds nothing to the matrix.
        }

        /// <summary>
        /// Called once before each time step; an element with no state of its own over time does nothing.
        /// </summary>
        public virtual void startIteration() {
        }

        /// <summary>
        /// Called on each sub-iteration of a step; an element whose stamp does not change does nothing.
        /// </summary>
        public virtual void doStep() {
        }

        /// <summary>
        /// Works out current from volts; elements whose current the solve gives (sources, wires) leave it.
        /// </summary>
        public virtual void calculateCurrent() {
        }

        public virtual void reset() {
            for (int i = 0; i != volts.Length; i++) {
                volts[i] = 0;
            }
            _curcount = 0;
        }

        public virtual void delete() {
            sim?.RemoveFromScopes(this);
        }

        public virtual double getVoltageDelta() => volts[0] - volts[1];

        public virtual double? getCurrent() => current;

        public double Power => getVoltageDelta() * current;

        /// <summary>
        /// Least bandwidth the element needs; 0 asks for nothing.
        /// </summary>
        public virtual double MinSimBandwidth => 0;

        public virtual bool NeedsAudioSimBandwidth => false;

        public virtual bool IsWire => this is WireElm;

        public virtual bool IsPolarityReversible => false;

        #endregion

        #region Readings and edits

        public virtual string DescriptionText => GetType().Name;

        public virtual string WikipediaUrl => null;

        public virtual IEnumerable<string> Links {
            get {
                if (WikipediaUrl != null) {
                    yield return WikipediaUrl.StartsWith("http", StringComparison.Ordinal) ? WikipediaUrl : "https://en.wikipedia.org/wiki/" + WikipediaUrl;
                }
            }
        }

        public virtual void getInfo(string[] arr) {
            arr[0] = DescriptionText;
            getBasicInfo(arr);
        }

        /// <summary>
        /// Fills slots 1 and 2 with the current and the voltage across the element.
        /// </summary>
        protected void getBasicInfo(string[] arr) {
            arr[1] = "I = " + Utils.getCurrentText(getCurrent().GetValueOrDefault());
            arr[2] = "Vd = " + Utils.getVoltageText(getVoltageDelta());
        }

        public virtual EditInfo getEditInfo(int n) => null;

        /// <summary>
        /// The element's edit list: getEditInfo(0, 1, ...) until null, each tied to this element.
        /// </summary>
        public EditInfo[] EditInfoList {
            get {
                var list = new List<EditInfo>();
                for (int n = 0; ; n++) {
                    var ei = getEditInfo(n);
                    if (ei == null) {
                        return list.ToArray();
                    }
                    ei.Element = this;
                    ei.ValueIndex = n;
                    ei.Circuit = sim;
                    list.Add(ei);
                }
            }
        }

        public static IEnumerable<IGrouping<string, EditInfo>> DialogGroups(CircuitElm e) {
            return e.EditInfoList.GroupBy(ei => ei.Section ?? "");
        }

        /// <summary>
        /// Reading line index of getInfo, or "" when the element has no such line.
        /// </summary>
        public string GetScopeText(int index) {
            var arr = new string[InfoCount];
            getInfo(arr);
            return index >= 0 && index < InfoCount ? arr[index] ?? "" : "";
        }

        /// <summary>
        /// The number on reading line index (after "= ", with its SI prefix), or NaN when there is none.
        /// </summary>
        public double GetScopeValue(int index) {
            string text;
            Utils.Exact = true;
            try {
                text = GetScopeText(index);
            } finally {
                Utils.Exact = false;
            }
            int eq = text.IndexOf("= ", StringComparison.Ordinal);
            double value;
            return eq >= 0 && EditInfo.TryParseUnitText(text.Substring(eq + 2), out value) ? value : double.NaN;
        }

        public virtual void setEditValue(int n, EditInfo ei) {
            // An element with no edit list takes no values.
        }

        #endregion

        #region Dump

        /// <summary>
        /// One dump line: the type code, x y x2 y2 flags, then the element's own values (DumpValues).
        /// </summary>
        public string Dump() {
            var s = CirSim.DumpTypeOf(this) + " " + x + " " + y + " " + x2 + " " + y2 + " " + flags;
            foreach (var v in DumpValues()) {
                s += " " + (v is double d ? d.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture));
            }
            return s;
        }

        protected virtual IEnumerable<object> DumpValues() {
            yield break;
        }

        #endregion

        #region Geometry

        protected CircuitPoint point1 = new CircuitPoint(), point2 = new CircuitPoint();
        public CircuitPoint Point1 => point1;
        public CircuitPoint Point2 => point2;
        public CircuitPoint[] Points => new[] { point1, point2 };

        protected CircuitPointD lead1, lead2, center;

        protected int dx, dy, dsign;
        protected double dn, dpx1, dpy1;
        protected double _dn => dn;
        protected double Dn => dn;
        protected double Dy => dy;
        protected double Dpx1 => dpx1;
        protected double length => dn;
        protected double dipx => dn / 2;
        protected double dny => dsign;
        protected float Dny => (float)dny;
        protected double _perpendicularCos => dpx1;
        protected double _perpendicularSin => dpy1;
        protected CircuitPoint _point => point1;
        protected double _scale = 1;
        protected double half2Width = 1;
        protected const double VoltageLeadLengthRatio = 0.5;

        public virtual CircuitPoint GetPost(int n) => n == 0 ? point1 : n == 1 ? point2 : null;

        public CircuitPoint[] Posts {
            get {
                var posts = new CircuitPoint[getPostCount()];
                for (int i = 0; i != posts.Length; i++) {
                    posts[i] = GetPost(i);
                }
                return posts;
            }
        }

        protected CircuitPoint[] post => Posts;

        /// <summary>
        /// Works out the end points, length, direction and perpendicular from x y x2 y2.
        /// </summary>
        public virtual void UpdatePoints() {
            dx = x2 - x;
            dy = y2 - y;
            dn = Math.Sqrt(dx * dx + dy * dy);
            dpx1 = dn == 0 ? 0 : dy / dn;
            dpy1 = dn == 0 ? 0 : -dx / dn;
            dsign = dy == 0 ? Math.Sign(dx) : Math.Sign(dy);
            point1 = new CircuitPoint(x, y);
            point2 = new CircuitPoint(x2, y2);
            center = new CircuitPointD((x + x2) / 2.0, (y + y2) / 2.0);
            calcLeads(dn / 2);
            // Until draw sets it more closely, the box holds the two end points.
            setBbox(point1, point2, 4);
        }

        /// <summary>
        /// Puts lead1 and lead2 len apart around the middle of the element.
        /// </summary>
        protected void calcLeads(double len) {
            if (dn < len || len == 0) {
                lead1 = new CircuitPointD(x, y);
                lead2 = new CircuitPointD(x2, y2);
                return;
            }
            lead1 = InterpPointD((dn - len) / (2 * dn), 0);
            lead2 = InterpPointD((dn + len) / (2 * dn), 0);
        }

        CircuitPointD InterpPointD(double f, double g) {
            return new CircuitPointD(x + dx * f + g * dpx1, y + dy * f + g * dpy1);
        }

        /// <summary>
        /// The point a fraction f of the way from a to b, moved g pixels to the side.
        /// </summary>
        protected static CircuitPointBresenham InterpPoint(CircuitPoint a, CircuitPoint b, double f, double g = 0) {
            double ddx = b.X - a.X, ddy = b.Y - a.Y;
            double len = Math.Sqrt(ddx * ddx + ddy * ddy);
            double gx = len == 0 ? 0 : g * ddy / len;
            double gy = len == 0 ? 0 : -g * ddx / len;
            return new CircuitPointBresenham((int)Math.Round(a.X + ddx * f + gx), (int)Math.Round(a.Y + ddy * f + gy));
        }

        public Rectangle BoundingBox { get; private set; }

        protected void setBbox(CircuitPoint a, CircuitPoint b, double w) {
            int iw = (int)Math.Ceiling(w);
            int xl = Math.Min(a.X, b.X) - iw, yl = Math.Min(a.Y, b.Y) - iw;
            BoundingBox = new Rectangle(xl, yl, Math.Max(a.X, b.X) + iw - xl, Math.Max(a.Y, b.Y) + iw - yl);
        }

        protected void SetBboxPoints(CircuitPoint a, CircuitPoint b, double w) => setBbox(a, b, w);

        #endregion

        #region Touch

        /// <summary>
        /// Whether a touch on the element operates it (a switch) while the circuit runs.
        /// </summary>
        public virtual bool UserInteractionEnabled { get; set; } = true;

        /// <summary>
        /// Touches on the element; only an element a touch operates (a switch) takes them.
        /// </summary>
        public virtual void TouchesBegan(CanvasTouch[] touches) {
        }

        public virtual void TouchesEnded(CanvasTouch[] touches) {
        }

        public virtual void TouchesCancelled(CanvasTouch[] touches) {
        }

        #endregion

        #region Drawing

        bool _selected;

        public void SetSelected(bool selected) {
            _selected = selected;
        }

        protected bool NeedsHighlight => _selected || (sim != null && sim.mouseElm == this);

        protected CheckBox printableCheckItem = new CheckBox(false);

        /// <summary>
        /// True when the circuit shows voltages along the elements.
        /// </summary>
        protected bool IsVoltageMode => sim != null && sim.IsVoltageMode;

        /// <summary>
        /// Draws the element; each element's draw draws its posts too.
        /// </summary>
        public void Draw(IGraphics g) {
            draw(g);
        }

        protected abstract void draw(IGraphics g);

        protected void DrawThickLine(IGraphics g, CircuitPointD a, CircuitPointD b) {
            g.DrawThickLine(Color.Gray, a, b);
        }

        protected void DrawLead(IGraphics g, CircuitPointD a, CircuitPointD b) {
            g.DrawLine(Color.Gray, a.X, a.Y, b.X, b.Y);
        }

        protected void DrawCircle(IGraphics g, CircuitPoint a, CircuitPoint b, double radius) {
            double cx = (a.X + b.X) / 2.0, cy = (a.Y + b.Y) / 2.0, r = Math.Abs(radius);
            var pts = new float[34];
            for (int i = 0; i <= 16; i++) {
                pts[2 * i] = (float)(cx + r * Math.Cos(i * Math.PI / 8));
                pts[2 * i + 1] = (float)(cy + r * Math.Sin(i * Math.PI / 8));
            }
            g.DrawPolyline(Color.Gray, pts);
        }

        protected void DrawPolygon(IGraphics g, Polygon p) {
            g.DrawPolygon(Color.Gray, p);
        }

        protected void DrawArrow(IGraphics g, PointF a, PointF b) {
            g.DrawLine(Color.Gray, a.X, a.Y, b.X, b.Y);
        }

        protected void DrawPost(IGraphics g, CircuitPoint p) {
            g.FillRect(p.X - 2, p.Y - 2, 4, 4);
        }

        protected void DrawPosts(IGraphics g) {
            if (sim != null && !sim.ShowPosts) {
                return;
            }
            for (int i = 0; i != getPostCount(); i++) {
                DrawPost(g, GetPost(i));
            }
        }

        protected void drawPosts(IGraphics g) => DrawPosts(g);

        #endregion

        /// <summary>
        /// The group the element was put in (CircuitView's add-to-group), or null.
        /// </summary>
        public CircuitElm Parent { get; set; }

        public virtual void Group(CircuitElm member) {
            member.Parent = this;
        }

        /// <summary>
        /// Name in expressions: E and the element's place in the circuit, as elms[n] is En.
        /// </summary>
        public string LabelName => sim == null ? DescriptionText : "E" + sim.elmList.IndexOf(this);

        public string ElementName => DescriptionText;

        public static class CaController {
            public static Color SelectColorStatic => Theme.Current.ElementEditSelection;
        }

        /// <summary>
        /// Codes of the waveforms a source can take.
        /// </summary>
        public static class WaveformType {
            public const int DC = 0;
            public const int Square = 2;
            public const int Noise = 7;
            public const int AM = 8;
        }
    }
}
