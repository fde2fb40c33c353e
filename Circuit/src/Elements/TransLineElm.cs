/*
 * Simulates a delay line between two ports. stamp sizes two circular histories to the delay in
 * whole time steps and models each end as the impedance in series with a voltage source.
 * startIteration records the wave each end sends out and advances the shared pointer, and doStep
 * drives each end's source with the wave the other end sent lenSteps iterations earlier. stamp has
 * to run before startIteration or doStep, because they index the arrays it allocates.
 */
using Circuit.Editors;
using CrossPlatformLibrary.Interface;
using CrossGraphics;

namespace Circuit.Elements
{
    /// <summary>
    /// Transmission line element: two voltage histories, a pointer into them, and two voltage
    /// sources, one at each end.
    /// </summary>
    public class TransLineElm : CircuitElm
    {
        private double delay;
        /// <summary>
        /// Characteristic impedance in ohms. It is stamped as each port's series resistor and also
        /// used in the wave formula.
        /// </summary>
        private double imped;
        /// <summary>
        /// Circular history of waves leaving the left port, read by the right port's source;
        /// voltageR mirrors it for the other direction. Both hold lenSteps values.
        /// </summary>
        private double[] voltageL;
        private double[] voltageR;
        private int lenSteps;
        /// <summary>
        /// Shared slot index: startIteration writes there and moves on, so doStep then reads the
        /// oldest stored value.
        /// </summary>
        private int ptr;
        private int width;
        private CircuitPoint[] posts;
        private CircuitPoint[] inner;
        private CircuitPoint ps1;
        private CircuitPoint ps2;
        private int voltSource1;
        private int voltSource2;
        private double current1;
        private double current2;
        private double curCount1;
        private double curCount2;

        public TransLineElm() : base()
        {
            delay = 10e-3;
            imped = 75;
            width = 16;
        }

        public TransLineElm(CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base(sim, xa, ya, xb, yb, f)
        {
            delay = st.nextTokenDouble();
            imped = st.nextTokenDouble();
            width = st.nextTokenInt();
        }

        protected override System.Collections.Generic.IEnumerable<object> DumpValues()
        {
            yield return delay;
            yield return imped;
            yield return width;
        }

        public override string DescriptionText => "transmission line";

        public override string WikipediaUrl => "Transmission_line";

        /// <summary>
        /// Posts 0 and 1 are the left port, 2 and 3 the right one; nodes 4 and 5 lie inside, between
        /// each port's impedance and the source giving the wave that arrives from the other end.
        /// </summary>
        public override int getPostCount() => 4;

        public override int getInternalNodeCount() => 2;

        public override int getVoltageSourceCount() => 2;

        /// <summary>
        /// Integer division pairs post 0 with 1 and post 2 with 3, so the ports are separate: (0,1)
        /// connects and (1,2) does not.
        /// </summary>
        public override bool getConnection(int n1, int n2) => n1 / 2 == n2 / 2;

        public override void setVoltageSource(int n, int v)
        {
            if (n == 0)
                voltSource1 = v;
            else
                voltSource2 = v;
        }

        public override void setCurrent(int vs, double c)
        {
            if (vs == voltSource1)
                current1 = c;
            else
                current2 = c;
        }

        /// <summary>
        /// Until UpdatePoints fills posts, posts 0 and 1 fall back to point1, and posts 2 and 3 to
        /// point2.
        /// </summary>
        public override CircuitPoint GetPost(int n) => posts != null ? posts[n] : n < 2 ? point1 : point2;

        public override void reset()
        {
            base.reset();
            if (voltageL != null)
            {
                System.Array.Clear(voltageL, 0, voltageL.Length);
                System.Array.Clear(voltageR, 0, voltageR.Length);
            }
            ptr = 0;
            current1 = current2 = curCount1 = curCount2 = 0;
        }

        /// <summary>
        /// Each end is the line's impedance in series with a source: lenSteps time steps hold the delay.
        /// </summary>
        public override void stamp()
        {
            // The step count is at least one. A 10 ms delay at a 5 µs time step gives 2000, and a
            // delay under half a step still gives 1.
            int n = System.Math.Max(1, (int)System.Math.Round(delay / sim.timeStep));
            // Reallocating drops the stored waves, so it happens only on the first stamp or when
            // the step count changes.
            if (voltageL == null || lenSteps != n)
            {
                lenSteps = n;
                voltageL = new double[lenSteps];
                voltageR = new double[lenSteps];
                ptr = 0;
            }
            // Each source sits between the port's second post and an internal node, and the
            // resistor joins that node to the port's first post.
            sim.stampVoltageSource(nodes[1], nodes[4], voltSource1);
            sim.stampVoltageSource(nodes[3], nodes[5], voltSource2);
            sim.stampResistor(nodes[0], nodes[4], imped);
            sim.stampResistor(nodes[2], nodes[5], imped);
        }

        /// <summary>
        /// Records the wave each end sent out in the step just solved (port voltage plus impedance
        /// times the current into the line) and moves on one step.
        /// </summary>
        public override void startIteration()
        {
            double i1 = (volts[0] - volts[4]) / imped;
            double i2 = (volts[2] - volts[5]) / imped;
            // Wave sent out at the left end. With volts[0] = 2, volts[1] = 0, volts[4] = 1 and
            // imped 75, i1 is 1/75 and the stored value is 2 + 1 = 3.
            voltageL[ptr] = volts[0] - volts[1] + imped * i1;
            voltageR[ptr] = volts[2] - volts[3] + imped * i2;
            // With lenSteps 1 the pointer stays at 0, so each wave is read back in the same
            // iteration.
            ptr = (ptr + 1) % lenSteps;
        }

        /// <summary>
        /// Each end's source gives the wave the other end sent lenSteps steps ago.
        /// </summary>
        public override void doStep()
        {
            sim.UpdateVoltageSource(nodes[1], nodes[4], voltSource1, voltageR[ptr]);
            sim.UpdateVoltageSource(nodes[3], nodes[5], voltSource2, voltageL[ptr]);
        }

        public override void calculateCurrent()
        {
            current1 = (volts[0] - volts[4]) / imped;
            current2 = (volts[2] - volts[5]) / imped;
        }

        public override double? getCurrent() => current1;

        public override double getVoltageDelta() => volts[0] - volts[1];

        public override void UpdatePoints()
        {
            base.UpdatePoints();
            // Picks the side the second conductor is drawn on: the sign of dx for a horizontal
            // line, otherwise the negated sign of dy. A zero result becomes 1.
            int ds = (dy == 0) ? System.Math.Sign(dx) : -System.Math.Sign(dy);
            if (ds == 0)
                ds = 1;
            ps1 = point1;
            ps2 = point2;
            posts = new CircuitPoint[] { point1, InterpPoint(point1, point2, 0, -width * ds), point2, InterpPoint(point1, point2, 1, -width * ds) };
            // Inner corners sit at 10% and 90% of the length, and draw joins each one to its post
            // with a short stub.
            inner = new CircuitPoint[] { InterpPoint(point1, point2, 0.1, 0), InterpPoint(point1, point2, 0.1, -width * ds), InterpPoint(point1, point2, 0.9, 0), InterpPoint(point1, point2, 0.9, -width * ds) };
            setBbox(posts[0], posts[3], 0);
        }

        protected override void draw(IGraphics g)
        {
            var c = NeedsHighlight ? Color.Blue : Color.Gray;
            g.DrawLine(c, inner[0].X, inner[0].Y, inner[2].X, inner[2].Y);
            g.DrawLine(c, inner[1].X, inner[1].Y, inner[3].X, inner[3].Y);
            for (int i = 0; i != 4; i++)
                g.DrawLine(c, posts[i].X, posts[i].Y, inner[i].X, inner[i].Y);
            drawPosts(g);
        }

        public override void getInfo(string[] arr)
        {
            arr[0] = "transmission line";
            arr[1] = "Z = " + Utils.getUnitText(imped, CircuitElm.ohmString);
            arr[2] = "delay = " + Utils.getUnitText(delay, "s");
            arr[3] = "V1 = " + Utils.getVoltageText(volts[0] - volts[1]);
            arr[4] = "V2 = " + Utils.getVoltageText(volts[2] - volts[3]);
            arr[5] = "I1 = " + Utils.getCurrentText(current1);
            arr[6] = "I2 = " + Utils.getCurrentText(current2);
        }

        public override EditInfo getEditInfo(int n)
        {
            if (n == 0)
                return new EditInfo("Delay (s)", delay);
            return n == 1 ? new EditInfo("Impedance (ohms)", imped) : null;
        }

        /// <summary>
        /// 0: delay (s), 1: impedance (ohms); both must be above zero.
        /// </summary>
        public override void setEditValue(int n, EditInfo ei)
        {
            // Zero or negative entries are ignored. A new delay takes effect at the next stamp,
            // which resizes the histories.
            if (n == 0 && ei.Value > 0)
                delay = ei.Value;
            if (n == 1 && ei.Value > 0)
                imped = ei.Value;
        }
    }
}
