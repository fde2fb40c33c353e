using CircuitLib.Audio;
using CrossGraphics;
using System;

namespace Circuit.Elements
{
  public class MicrophoneElm : CircuitElm
  {
    IAudioRecorder _recorder;
    private bool _recorderFailed;
    private double _lastSample;
    private double _peakAmplitude;
    bool _active;

    public override string DescriptionText => "microphone: driven by audio input";

    public override string WikipediaUrl => "Microphone";

    /// <summary>
    /// Tells the simulation a minimum bandwidth is needed for audio input.
    /// </summary>
    public override double MinSimBandwidth => 2000;

    public override bool NeedsAudioSimBandwidth => true;

    CircuitPoint _recvrTop, _recvrBottom, _activePoint;
    CircuitPoint _standTop, _standBotLeft, _standBotCenter, _standBotRight;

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
      CirSim.TheInstance.NeedsAudioRestart = true;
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
      _recorderFailed = false;
      _lastSample = 0;
      _peakAmplitude = 0;
      volts[0] = 0;
      volts[1] = 0;
      volts[2] = 0;
      cnodes[0] = null;
      cnodes[1] = null;
      cnodes[2] = null;

      CirSim.TheInstance.NeedsAudioRestart = true;
    }

    public override void UpdatePoints()
    {
      base.UpdatePoints();
    }

    protected override void draw(IGraphics g)
    {
      // The stand uses the wire colour unless a drag colour other than dark gray is set.
      Color colorToUse = object.Equals(DragColor, DarkGrayColor) ? WireColor : DragColor;
      if (_standTop != null)
      {
        drawThickLinePt(_standTop, _standBotLeft, colorToUse);
        drawThickLinePt(_standTop, _standBotRight, colorToUse);
        drawThickLinePt(_standTop, _standBotCenter, colorToUse);
      }

      // The stand is drawn even when not Visible; posts only when visible.
      if (!Visible) return;

      var affs = _active;
      // Posts 0 and 1 are marked with the active state before the default post drawing.
      drawPost(g, post[0], affs);
      drawPost(g, post[1], affs);
      drawPosts(g);
    }

    public override bool IsPolarityReversible => true;

    public override void getInfo(string[] arr)
    {
    }

    public override void setEditValue(int n, EditInfo ei)
    {
      
    }
  }
}
