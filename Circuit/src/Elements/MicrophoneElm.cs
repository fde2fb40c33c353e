using CircuitLib.Audio;
using Circuit.Elements.Input;
using CrossGraphics;
using System;
using System.Collections.Generic;

namespace Circuit.Elements
{
  public class MicrophoneElm : CircuitElm
  {
    IAudioRecorder _recorder;
    private bool _recorderFailed;
    private double _lastSample;
    private double _peakAmplitude;
    bool _active;

    /// <summary>
    /// Output voltage for a full-scale sample (1), and the resistance in series with the source.
    /// </summary>
    double _maxVoltage = 1;
    const double OutputResistance = 1000;
    const int SampleRate = 44100;
    AudioInput _input;

    /// <summary>
    /// The circuit nodes of the posts and the internal node, as last joined.
    /// </summary>
    CircuitNode[] cnodes = new CircuitNode[3];

    public MicrophoneElm()
    {
    }

    public MicrophoneElm(CirSim sim, int xa, int ya, int xb, int yb, int f, StringTokenizer st) : base(sim, xa, ya, xb, yb, f)
    {
      _maxVoltage = st.nextTokenDouble();
    }

    protected override IEnumerable<object> DumpValues()
    {
      yield return _maxVoltage;
    }

    public override string DescriptionText => "microphone: driven by audio input";

    public override string WikipediaUrl => "Microphone";

    /// <summary>
    /// Tells the simulation a minimum bandwidth is needed for audio input.
    /// </summary>
    public override double MinSimBandwidth => 2000;

    public override bool NeedsAudioSimBandwidth => true;

    CircuitPoint _recvrTop, _recvrBottom, _activePoint;
    CircuitPoint _standTop, _standBotLeft, _standBotCenter, _standBotRight;

    /// <summary>
    /// Post 0 is the output, post 1 its return; the samples drive a source from post 1 to internal node 2,
    /// which reaches post 0 through OutputResistance.
    /// </summary>
    public override int getInternalNodeCount() => 1;

    public override int getVoltageSourceCount() => 1;

    /// <summary>
    /// Starts a recorder the first time the circuit is stamped; when the app gives none, the
    /// microphone stays silent.
    /// </summary>
    public override void stamp()
    {
      if (_recorder == null && !_recorderFailed)
      {
        _recorder = sim.CreateAudioRecorder(SampleRate);
        _recorderFailed = _recorder == null;
        if (_recorder != null)
        {
          _input = new AudioInput(_recorder.SampleRate);
          _recorder.WriteSamples = _input.Write;
          _active = true;
        }
      }
      sim.stampVoltageSource(nodes[1], nodes[2], voltSource);
      sim.stampResistor(nodes[2], nodes[0], OutputResistance);
    }

    public override void startIteration()
    {
      if (_input == null)
        return;
      _lastSample = _input.Read(sim.SimTime);
      _peakAmplitude = Math.Max(_peakAmplitude, Math.Abs(_lastSample));
    }

    public override void doStep()
    {
      sim.UpdateVoltageSource(nodes[1], nodes[2], voltSource, _lastSample * _maxVoltage);
    }

    public override void calculateCurrent()
    {
      current = (volts[2] - volts[0]) / OutputResistance;
    }

    public override void delete()
    {
      if (_recorder != null)
      {
        // Detach the sample callback before disposing, so the recorder no longer calls into this
        // element.
        _recorder.WriteSamples = null;
        _recorder.Dispose();
        _recorder = null;
      }

      // The audio setup has to be restarted once an input goes away.
      sim.NeedsAudioRestart = true;
    }

    /// <summary>
    /// Same teardown as delete, plus clearing state on all three nodes; no new recorder is made
    /// here.
    /// </summary>
    public override void reset()
    {
      if (_recorder != null)
      {
        _recorder.WriteSamples = null;
        _recorder.Dispose();
        _recorder = null;
      }

      _active = false;
      _input = null;
      _recorderFailed = false;
      _lastSample = 0;
      _peakAmplitude = 0;
      volts[0] = 0;
      volts[1] = 0;
      volts[2] = 0;
      cnodes[0] = null;
      cnodes[1] = null;
      cnodes[2] = null;

      sim.NeedsAudioRestart = true;
    }

    public override void UpdatePoints()
    {
      base.UpdatePoints();
      // The receiver sits across the middle of the element; the stand hangs below it.
      _recvrTop = InterpPoint(point1, point2, 0.5, 8);
      _recvrBottom = InterpPoint(point1, point2, 0.5, -8);
      _activePoint = InterpPoint(point1, point2, 0.5, 12);
      _standTop = InterpPoint(point1, point2, 0.5, -10);
      _standBotLeft = InterpPoint(point1, point2, 0.4, -24);
      _standBotCenter = InterpPoint(point1, point2, 0.5, -24);
      _standBotRight = InterpPoint(point1, point2, 0.6, -24);
      setBbox(point1, point2, 24);
    }

    protected override void draw(IGraphics g)
    {
      // The stand uses the wire colour unless a drag colour other than dark gray is set.
      Color colorToUse = object.Equals(DragColor, DarkGrayColor) ? WireColor : DragColor;
      if (_standTop != null)
      {
        drawThickLinePt(g, _standTop, _standBotLeft, colorToUse);
        drawThickLinePt(g, _standTop, _standBotRight, colorToUse);
        drawThickLinePt(g, _standTop, _standBotCenter, colorToUse);
      }

      // The stand is drawn even when not Visible; posts only when visible.
      if (!Visible) return;

      // Posts 0 and 1 are marked with the active state before the default post drawing.
      drawPost(g, post[0], _active);
      drawPost(g, post[1], _active);
      drawPosts(g);
    }

    public override bool IsPolarityReversible => true;

    public override void getInfo(string[] arr)
    {
      arr[0] = "microphone";
      getBasicInfo(arr);
      arr[3] = _active ? "recording" : "no recorder";
      arr[4] = "peak = " + Utils.getVoltageText(_peakAmplitude * _maxVoltage);
      arr[5] = "Vmax = " + Utils.getVoltageText(_maxVoltage);
    }

    public override EditInfo getEditInfo(int n) => n == 0 ? new EditInfo("Max Voltage (V)", _maxVoltage) : null;

    /// <summary>
    /// 0: the output voltage of a full-scale sample.
    /// </summary>
    public override void setEditValue(int n, EditInfo ei)
    {
      if (n == 0)
        _maxVoltage = ei.Value;
    }
  }
}
