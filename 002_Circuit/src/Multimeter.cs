using CrossGraphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using Circuit.Elements;
using Color = CrossGraphics.Color;
using Font = CrossGraphics.Font;

namespace Circuit
{
  /// <summary>
  /// Readout of an element's info lines, with per-line toggles for scope traces.
  /// </summary>
  public class Multimeter : CanvasContent
  {
    // colors used to plot corresponding scope traces
    public Color BackColor;
    public Color TextColor;
    public Color BrightColor;

    readonly Font ButtonFont;
    readonly Font ValFont;
    readonly Font UnitsFont;
    readonly Font[] _labelFonts;
    const float VerticalPadding = 11; // Empty space between above & below metrics

    float _valFontHeight;
    float _labelFontHeight;
    float _unitsFontHeight;
    string[] _infos = new string[CircuitElm.InfoCount];
    int _infoCount;
    /// <summary>
    /// One nullable entry per info line; null means no scope state is set for that line.
    /// </summary>
    ScopeTrackRetentionPolicy?[] _scopeStates = new ScopeTrackRetentionPolicy?[CircuitElm.InfoCount];
    Color[] _scopeColor, _brightScopeColor = new Color[CircuitElm.InfoCount];
    float _lineHeight, _lineSpace, _unitsWidth, _desiredHeight;
    public event Action<CircuitElm, int> ToggleScopeValue;
    private CircuitElm _element;
    private bool supportsReversePolarity;

    List<HitRegion> _hitRegions;
    float _revWidth;
    readonly object _graphicEntity; // Unique marker for detecting if Multimeters need an Update()
    bool _needsUpdate;
    bool _needsLayout;
    string etitle;

    public Multimeter(float fontScale = 1f)
    {
    }

    /// <summary>
    /// Font is chosen by line count, index _infoCount - 1, so _infoCount must be at least 1.
    /// </summary>
    Font LabelFont => _labelFonts[_infoCount - 1];

    public float DesiredHeight => _desiredHeight;

    /// <summary>
    /// Only a single-line readout can be resized.
    /// </summary>
    public bool Sizeable => _infoCount == 1;

    public string Title => etitle;

    public CircuitElm Element
    {
      set
      {
      }
    }

    public bool FullRowSelect { private get; set; }

    public override void TouchesBegan(CanvasTouch[] touches, CanvasKeys keys)
    {
      // Each touch is handled on its own by location.
      foreach (var t in touches)
      {
        TouchesBegan(t.Location);
      }
    }

    void TouchesBegan(PointF loc)
    {
      return;
    }

    public bool UpdateOnDraw { private get; set; }

    public bool DrawElementTitle { private get; set; }

    public string ElementTitle { private get; set; }

    public override void Draw(IGraphics c)
    {
    }

    void UpdateScopeState()
    {
    }

    const string ReversePolarityTitle = "Reverse Polarity";

    public void Update()
    {
      UpdateScopeState();
      var newReverse = etitle == ReversePolarityTitle;
      // !a != !b is the same test as a != b; assign only when support changes.
      if (!supportsReversePolarity != !newReverse)
      {
        supportsReversePolarity = newReverse;
      }
    }

    class HitRegion
    {
      public RectangleF Rect;
      public int InfoIndex;
    }
  }
}
