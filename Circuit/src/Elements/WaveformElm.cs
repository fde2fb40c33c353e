/*
 * Holds what every waveform source shares: the kind plus amplitude, frequency, offset, phase and
 * duty cycle, saved and loaded in that order. ComputeWaveValue turns the simulation time into a
 * phase angle and stores the output, which getVoltage returns and stamp uses for every kind except
 * DC. A dependent source parses its expression lazily, once, against the circuit's element list.
 * getEditInfo and setEditValue share one field numbering, and a frequency edit moves freqTimeZero
 * so the phase carries on without a jump. Derived classes supply the DC drawing and may draw the
 * other interiors.
 */
using CrossGraphics; 
using Circuit.Editors;
using CrossPlatformLibrary.Interface;

namespace Circuit.Elements
{
    /// <summary>
    /// Base class for sources. The waveform field picks the kind (WF_DC through WF_DEPENDENT), and
    /// that choice drives stamping, drawing and bandwidth.
    /// </summary>
    public abstract class WaveformElm : CircuitElm
    {
        /// <summary>
        /// Indexes WaveformNames and the edit choice directly, so its value doubles as a list
        /// position.
        /// </summary>
        protected int waveform;

        // constants for waveform types; WF_DC == 0 is DC source
        protected const int WF_DC = 0;
        protected const int WF_AC = 1;
        protected const int WF_SQUARE = 2;
        protected const int WF_TRIANGLE = 3;
        protected const int WF_SAWTOOTH = 4;
        protected const int WF_PULSE = 5;
        protected const int WF_DEPENDENT = 6;

        protected double frequency;
        protected double maxValue;
        /// <summary>
        /// Time origin of the phase. reset sets it to zero and a frequency edit moves it.
        /// </summary>
        protected double freqTimeZero;
        protected double bias;
        /// <summary>
        /// Held in degrees and converted to radians when the phase angle is formed.
        /// </summary>
        protected double phaseShift;
        /// <summary>
        /// A fraction of the period for square and pulse; AM uses it as the ratio of tone frequency
        /// to carrier frequency.
        /// </summary>
        protected double dutyCycle;
        protected string _customExpressionText;

        /// <summary>
        /// Set once parsing has been tried, even when it failed, so a bad expression is reported
        /// once and not on every step. reset and the equation edit clear it.
        /// </summary>
        bool _customExpressionParsed;
        Expression _customExpression;

        protected const int circleSize = 17;

        /// <summary>
        /// Output last computed by ComputeWaveValue. getVoltage returns it, and it is 0 until the
        /// first computation.
        /// </summary>
        double _waveValue;

        protected WaveformElm()
        {
            waveform = WF_DC;
            maxValue = 5;
            frequency = 40;
            dutyCycle = 0.5;
        }

        /// <summary>
        /// Dump values: waveform frequency maxValue bias phaseShift dutyCycle, and for a dependent
        /// source its expression.
        /// </summary>
        protected WaveformElm(CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base(sim, xa, ya, xb, yb, f)
        {
            waveform = st.nextTokenInt();
            frequency = st.nextTokenDouble();
            maxValue = st.nextTokenDouble();
            bias = st.nextTokenDouble();
            phaseShift = st.nextTokenDouble();
            dutyCycle = st.nextTokenDouble();
            // The expression token is optional, so a dependent source saved without one keeps null
            // text.
            if (waveform == WF_DEPENDENT && st.hasMoreTokens())
                _customExpressionText = st.nextToken();
        }

        protected override System.Collections.Generic.IEnumerable<object> DumpValues()
        {
            yield return waveform;
            yield return frequency;
            yield return maxValue;
            yield return bias;
            yield return phaseShift;
            yield return dutyCycle;
            // Spaces are removed because the constructor reads the expression back as a single
            // token.
            if (waveform == WF_DEPENDENT && !string.IsNullOrEmpty(_customExpressionText))
                yield return _customExpressionText.Replace(" ", "");
        }

        public override int getVoltageSourceCount() => 1;

        /// <summary>
        /// A source reads plus (post 1) against minus (post 0).
        /// </summary>
        public override double getVoltageDelta() => volts[1] - volts[0];

        /// <summary>
        /// The source's voltage at this moment: its waveform at SimTime.
        /// </summary>
        protected void ComputeWaveValue()
        {
            double t = circuitBase.SimTime;
            // Phase angle in radians. At 50 Hz, with t = 0.005, freqTimeZero 0 and phaseShift 90,
            // w is π/2 + π/2 = π.
            double w = 2 * System.Math.PI * (t - freqTimeZero) * frequency + phaseShift * System.Math.PI / 180;
            // The % operator keeps the sign of w, so a negative angle, for example from a negative
            // phase shift, is moved into the range 0 to 2π.
            double p = w % (2 * System.Math.PI);
            if (p < 0)
                p += 2 * System.Math.PI;
            switch (waveform)
            {
                case WF_DC:
                    _waveValue = maxValue + bias;
                    break;
                case WF_AC:
                    _waveValue = System.Math.Sin(w) * maxValue + bias;
                    break;
                case WF_SQUARE:
                    // The output is +maxValue while p is within dutyCycle of the cycle, then
                    // -maxValue. With dutyCycle 0.25 it stays high up to p = π/2.
                    _waveValue = bias + (p > 2 * System.Math.PI * dutyCycle ? -maxValue : maxValue);
                    break;
                case WF_TRIANGLE:
                    // Rises from -maxValue at p = 0 to +maxValue at p = π, then falls back; at p =
                    // π/2 the value is bias.
                    _waveValue = bias + maxValue * (p < System.Math.PI ? p * (2 / System.Math.PI) - 1 : 1 - (p - System.Math.PI) * (2 / System.Math.PI));
                    break;
                case WF_SAWTOOTH:
                    // Ramps from -maxValue at p = 0 to just under +maxValue as p nears 2π.
                    _waveValue = bias + p * (maxValue / System.Math.PI) - maxValue;
                    break;
                case WF_PULSE:
                    // Steps between bias + maxValue and bias, while square swings both ways around
                    // bias.
                    _waveValue = p < 2 * System.Math.PI * dutyCycle ? maxValue + bias : bias;
                    break;
                case WaveformType.Noise:
                    // Draws a new uniform value in bias ± maxValue on every call, so the output
                    // changes each time the wave is computed.
                    _waveValue = bias + (circuitBase.Random.NextDouble() * 2 - 1) * maxValue;
                    break;
                case WaveformType.AM:
                    // A carrier at the frequency whose amplitude a tone at dutyCycle times the frequency swings between 0 and maxValue.
                    _waveValue = bias + maxValue * System.Math.Sin(w) * (1 + System.Math.Sin(w * dutyCycle)) / 2;
                    break;
                case WF_DEPENDENT:
                    if (!_customExpressionParsed)
                    {
                        _customExpressionParsed = true;
                        try
                        {
                            // Always parsed with the invariant number format, matching the dump.
                            // Element references are resolved against the circuit's element list.
                            _customExpression = Expression.Parse(_customExpressionText, System.Globalization.NumberFormatInfo.InvariantInfo, circuitBase.elmList);
                        }
                        catch (System.FormatException ex)
                        {
                            // Only a FormatException is caught; it is reported against this
                            // element instead of propagating.
                            circuitBase.ReportError(ex.Message, this);
                        }
                    }
                    // Evaluated at the simulation time t, not at t - freqTimeZero, so frequency
                    // edits do not shift it. With no expression the output is 0.
                    _waveValue = _customExpression == null ? 0 : _customExpression.Eval(t);
                    break;
            }
        }

        public double getVoltage()
        {
            return _waveValue;
        }

        /// <summary>
        /// The order follows the waveform constants, because getInfo and the edit choice index this
        /// array by waveform.
        /// </summary>
        static readonly string[] WaveformNames = { "DC", "AC", "Square Wave", "Triangle", "Sawtooth", "Pulse", "Dependent", "Noise", "AM" };

        public override void getInfo(string[] arr)
        {
            // Non-DC names are lower-cased, so waveform 2 gives "square wave source".
            arr[0] = waveform == WF_DC ? "voltage source" : WaveformNames[waveform].ToLowerInvariant() + " source";
            getBasicInfo(arr);
            arr[3] = (waveform == WF_DC ? "V = " : "Vmax = ") + Utils.getVoltageText(maxValue);
            // Skipped for DC, noise and dependent sources, none of which reads frequency.
            if (waveform != WF_DC && waveform != WaveformType.Noise && waveform != WF_DEPENDENT)
                arr[4] = "f = " + Utils.getUnitText(frequency, "Hz");
            if (bias != 0)
                arr[5] = "Voff = " + Utils.getVoltageText(bias);
        }

        /// <summary>
        /// 0 the voltage, 1 the waveform, 2 the frequency, 3 the DC offset, 4 the equation (dependent
        /// sources), 5 the phase in degrees, 6 the duty cycle.
        /// </summary>
        public override EditInfo getEditInfo(int n)
        {
            switch (n)
            {
                case 0:
                    return new EditInfo(waveform == WF_DC ? "Voltage" : "Max Voltage", maxValue);
                case 1:
                    // Lists every name with the current kind selected. setEditValue stores the
                    // chosen index straight back into waveform.
                    var ei = new EditInfo("Waveform");
                    ei.Choice = new Choice(WaveformNames);
                    ei.Choice.SelectedIndex = waveform;
                    return ei;
                case 2:
                    return new EditInfo("Frequency (Hz)", frequency);
                case 3:
                    return new EditInfo("DC Offset (V)", bias);
                case 4:
                    return new EditInfo("Equation", _customExpressionText ?? "");
                case 5:
                    return new EditInfo("Phase Offset (degrees)", phaseShift);
                case 6:
                    return new EditInfo("Duty Cycle", dutyCycle);
            }
            return null;
        }

        #region Calcs

        protected abstract void DrawDC(IGraphics g);

        public bool IsDC
        {
            get { return waveform == WF_DC; }
        }

        public double Frequency
        {
            get { return frequency; }
        }

        /// <summary>
        /// Reset also marks the custom expression as needing to be parsed again.
        /// </summary>
        public override void reset()
        {
            // Moving the phase origin back to 0 makes the wave restart from its phaseShift at time
            // zero.
            freqTimeZero = 0;
            _customExpressionParsed = false;
        }

        /// <summary>
        /// Non-DC sources ask for a bandwidth of at least 20; DC uses the base value.
        /// </summary>
        public override double MinSimBandwidth
        {
            get { return IsDC ? base.MinSimBandwidth : 20; }
        }

        #endregion
        #region Gui

        protected virtual int DCSize
        {
            get { return 2; }
        }

        private CrossGraphics.Polygon _dependentPolygon;
        private float[] _acLine;

        public override void UpdatePoints()
        {
            base.UpdatePoints();
            int dcx = IsDC ? DCSize : 0;
            // A DC source shifts the polygon along the lead by DCSize pixels.
            CircuitPointBresenham topRight = InterpPoint(Point1, Point2, (dipx + 4 + dcx) / length);
            // The corners sit 4 and 14 pixels either side of dipx along the lead, and the lower
            // pair is offset 10 * dny / length from the line.
            CircuitPointBresenham topLeft = InterpPoint(Point1, Point2, (dipx - 4 + dcx) / length);
            CircuitPointBresenham bottomRight = InterpPoint(Point1, Point2, (dipx + 14 + dcx) / length, 10 * dny / length);
            CircuitPointBresenham bottomLeft = InterpPoint(Point1, Point2, (dipx - 14 + dcx) / length, 10 * dny / length);

            // Closed by repeating topRight. draw's arrow runs from point 3 to point 2, that is
            // from bottomRight to bottomLeft.
            _dependentPolygon = new CrossGraphics.Polygon(topRight, topLeft, bottomLeft, bottomRight, topRight);
            _acLine = new[]
                {
                    (float)(-5 + (dcx * 2) + (dipx + lead1.X)), (5 * Dny),
                    0, 0, 0,0,
                    (float)(5 + dipx),0
            };
        }

        protected virtual void DrawWaveformInterior(IGraphics g)
        {
        }

        protected virtual void DrawDependentInterior(IGraphics g)
        {
        }

        #endregion
        #region Canvas Stuff

        public override void stamp()
        {
            // DC stamps its fixed voltage; other waveforms stamp the current getVoltage value.
            if (waveform == WF_DC)
                Circuit.StampVoltageSource(Node1, Node2, VoltSource, maxValue + bias);
            else
                Circuit.StampVoltageSource(Node1, Node2, VoltSource, getVoltage());
        }

        #endregion
        protected override void draw(IGraphics g)
        {
            // Only DC, AC and dependent kinds draw an interior first; the others go straight to
            // the leads.
            if (IsDC)
                DrawDC(g);
            else if (waveform == WF_AC)
                DrawWaveformInterior(g);
            else if (waveform == WF_DEPENDENT)
                DrawDependentInterior(g);

            // draw second lead
            DrawLead(g, lead2, Point2);

            // draw first lead, with bold line for voltage
            g.DrawThickLine(Color.Gray, Point1, lead1);

            // draw circle
            DrawCircle(g, Point1, Point2, dsign * circleSize * 1.2);

            // In voltage mode a symbol is drawn for the kind; otherwise the posts are drawn
            // instead.
            if (IsVoltageMode)
            {
                if (IsDC)
                    drawWaveform(g, ref lead1);
                else if (waveform == WF_AC)
                    g.DrawPolyline(Color.Gray, _acLine);
                else
                    DrawPolygon(g, _dependentPolygon);
            }
            else
                DrawPosts(g);

            // Checks for null because UpdatePoints may not have run yet.
            if (waveform == WF_DEPENDENT && _dependentPolygon != null)
                DrawArrow(g, _dependentPolygon.Points[3], _dependentPolygon.Points[2]);

            drawWaveform(g, ref center);
        }

        // draw battery symbol in middle of vertical wire
        protected void drawWaveform(IGraphics g, ref CircuitPointD center)
        {
            // Lighter gray when not in voltage mode.
            var color = IsVoltageMode ? Color.Gray : Color.LightGray;

            g.DrawLine(color, center.X - 1, center.Y, center.X + 1, center.Y);
            g.DrawLine(color, center.X - 1, center.Y - 5, center.X - 1, center.Y + 5);
            g.DrawLine(color, center.X + 3, center.Y - 9, center.X + 3, center.Y + 9);
            g.DrawLine(color, center.X + 3, center.YPlus(-9), center.X + 3, center.YPlus(+9));
            g.DrawLine(color, center.X + 3, center.YPlus(-9), center.X + 3, center.YPlus(+9));
            g.DrawLine(color, center.X + 3, center.YPlus(-9), center.X + 3, center.YPlus(+9));
            g.DrawLineInt(color.R, color.G, color.B, center.X + 4, center.Y + 1, center.X + 4, center.Y - 1);
            g.DrawLine(color, center.X + 7, center.Y - 5, center.X + 7, center.Y + 5);
            g.DrawLine(color, center.X + 11, center.Y - 9, center.X + 11, center.Y + 9);
            g.DrawLineInt(color.R, color.G, color.B, center.X + 12, center.Y + 1, center.X + 12, center.Y - 1);
        }

        /// <summary>
        /// Field 4 takes the text as the expression, parsed again at the next step, and opens the
        /// equation dialog with the element's current dump.
        /// </summary>
        public override void setEditValue(int n, EditInfo ei)
        {
            // No range checks are made, so values such as a duty cycle above 1 are kept as
            // entered.
            if (n == 0)
                maxValue = ei.Value;
            if (n == 1)
                waveform = ei.Choice.SelectedIndex;
            if (n == 2)
            {
                // The phase of the wave carries on from where it is at the old frequency.
                double oldfreq = frequency;
                frequency = ei.Value;
                // Keeps (SimTime - freqTimeZero) × frequency unchanged. At SimTime 1 s after 10
                // cycles at 10 Hz, a new 20 Hz sets the origin to 1 - 10/20 = 0.5, and 20 × 0.5 is
                // again 10. Frequency 0 puts the origin at 0.
                freqTimeZero = frequency == 0 ? 0 : circuitBase.SimTime - oldfreq * (circuitBase.SimTime - freqTimeZero) / frequency;
            }
            if (n == 3)
                bias = ei.Value;
            if (n == 5)
                phaseShift = ei.Value;
            if (n == 6)
                dutyCycle = ei.Value;
            if (n == 4)
            {
                _customExpressionText = ei.textf.Text;
                _customExpressionParsed = false;
                // Dump runs after the new text is stored, so the dialog receives the updated
                // expression.
                CircuitEditInfo.Instance.StartDialog(EditDialogType.Equations, this, Dump());
            }
        }
    }
}
