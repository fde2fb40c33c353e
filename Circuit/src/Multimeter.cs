using CrossGraphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using Circuit.Elements;
using Color = CrossGraphics.Color;
using Font = CrossGraphics.Font;

namespace Circuit
{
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
    /// <summary>
    /// Also the left margin and, halved, the top of each touch region.
    /// </summary>
    const float VerticalPadding = 11; // Empty space between above & below metrics

    float _valFontHeight;
    float _labelFontHeight;
    float _unitsFontHeight;
    string[] _infos = new string[CircuitElm.InfoCount];
    /// <summary>
    /// At least 1, since LabelFont indexes the font table with it minus one.
    /// </summary>
    int _infoCount;
    /// <summary>
    /// Null where no scope follows that line; the index is the info line.
    /// </summary>
    ScopeTrackRetentionPolicy?[] _scopeStates = new ScopeTrackRetentionPolicy?[CircuitElm.InfoCount];
    /// <summary>
    /// _scopeColor is allocated in the constructor; each holds one colour per info line.
    /// </summary>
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
      BackColor = Color.White;
      TextColor = Color.Black;
      BrightColor = Color.Orange;
      ButtonFont = new Font("Helvetica", 14 * fontScale);
      ValFont = new Font("Helvetica-Bold", 20 * fontScale);
      UnitsFont = new Font("Helvetica", 14 * fontScale);
      // Fewer lines get larger labels: one line 24 points, ten lines 15.
      _labelFonts = new Font[CircuitElm.InfoCount];
      // Font i serves a list of i + 1 lines.
      for (var i = 0; i < _labelFonts.Length; i++)
        _labelFonts[i] = new Font("Helvetica", (24 - i) * fontScale);
      _valFontHeight = ValFont.Size;
      _unitsFontHeight = UnitsFont.Size;
      _scopeColor = new Color[CircuitElm.InfoCount];
      _hitRegions = new List<HitRegion>();
    }

    Font LabelFont => _labelFonts[_infoCount - 1];

    public float DesiredHeight => _desiredHeight;

    public bool Sizeable => _infoCount == 1;

    public string Title => etitle;

    public CircuitElm Element
    {
      get { return _element; }
      set
      {
        _element = value;
        _needsUpdate = _needsLayout = true;
        // ReadInfos runs before Update, since Update checks the title it sets.
        ReadInfos();
        Update();
      }
    }

    /// <summary>
    /// Reads the element's info lines; line 0 is its title.
    /// </summary>
    void ReadInfos()
    {
      _infos = new string[CircuitElm.InfoCount];
      _element?.getInfo(_infos);
      _infoCount = Math.Max(1, Array.FindLastIndex(_infos, x => x != null) + 1);
      etitle = _infos[0];
      _needsUpdate = false;
    }

    /// <summary>
    /// The element and info line under p, or (null, -1) when p is on no line.
    /// </summary>
    public (CircuitElm Element, int Id) HandleTouchPoint(PointF p)
    {
      foreach (var r in _hitRegions)
      {
        // Regions come from the most recent Draw, so a touch before the first draw finds nothing.
        if (r.Rect.Contains(p))
          return (_element, r.InfoIndex);
      }
      return (null, -1);
    }

    public bool FullRowSelect { private get; set; }

    public override void TouchesBegan(CanvasTouch[] touches, CanvasKeys keys)
    {
      foreach (var t in touches)
      {
        TouchesBegan(t.Location);
      }
    }

    void TouchesBegan(PointF loc)
    {
      var hit = HandleTouchPoint(loc);
      if (hit.Element != null)
        ToggleScopeValue?.Invoke(hit.Element, hit.Id);
    }

    public bool UpdateOnDraw { private get; set; } = true;

    public bool DrawElementTitle { private get; set; }

    public string ElementTitle { private get; set; }

    public override void Draw(IGraphics c)
    {
      // A 240-wide frame at Position, at least 60 high, with no touches.
      Draw(c, new RectangleF(Position, new SizeF(240, Math.Max(_desiredHeight, 60))), null);
    }

    /// <summary>
    /// Lays the info lines out in frame: the title, then each value with its label and units; a
    /// line some scope follows takes that track's colour, a touched line is drawn bright.
    /// </summary>
    public void Draw(IGraphics c, RectangleF frame, IEnumerable<PointF> touches)
    {
      if (UpdateOnDraw || _needsUpdate)
      {
        ReadInfos();
        Update();
      }
      c.SetColor(BackColor);
      c.FillRect(frame.X, frame.Y, frame.Width, frame.Height);
      _labelFontHeight = LabelFont.Size;
      _lineHeight = Math.Max(_labelFontHeight, _valFontHeight);
      // Each row is the taller of label and value plus padding.
      _lineSpace = _lineHeight + VerticalPadding;
      _unitsWidth = frame.Width / 4;
      var y = frame.Y + VerticalPadding;
      if (DrawElementTitle)
      {
        c.SetFont(LabelFont);
        c.SetColor(TextColor);
        c.DrawString(ElementTitle ?? etitle ?? "", frame.X + VerticalPadding, y);
        y += _lineSpace;
      }
      var regions = new List<HitRegion>();
      for (var i = 1; i < _infoCount; i++)
      {
        var info = _infos[i];
        if (info == null)
          continue;
        var rect = new RectangleF(frame.X, y - VerticalPadding / 2, frame.Width, _lineSpace);
        regions.Add(new HitRegion { Rect = rect, InfoIndex = i });
        var touched = touches != null && System.Linq.Enumerable.Any(touches, rect.Contains);
        var color = _scopeStates[i] != null ? (touched ? _brightScopeColor[i] : _scopeColor[i]) : (touched ? BrightColor : TextColor);
        // "speed = 1.2 krpm" splits into label "speed", value "1.2" and units "krpm"; a line with
        // no " = " gets an empty label.
        var eq = info.IndexOf(" = ", StringComparison.Ordinal);
        var label = eq >= 0 ? info.Substring(0, eq) : "";
        var value = eq >= 0 ? info.Substring(eq + 3) : info;
        var sp = value.LastIndexOf(' ');
        var units = sp >= 0 ? value.Substring(sp + 1) : "";
        c.SetColor(color);
        c.SetFont(LabelFont);
        c.DrawString(label, frame.X + VerticalPadding, y);
        c.SetFont(ValFont);
        c.DrawString(sp >= 0 ? value.Substring(0, sp) : value, frame.X + frame.Width / 4, y);
        c.SetFont(UnitsFont);
        c.DrawString(units, frame.Right - _unitsWidth, y);
        y += _lineSpace;
      }
      _hitRegions = regions;
      // The height the lines took, which the next parameterless Draw uses.
      _desiredHeight = y - frame.Y;
      _needsLayout = false;
    }

    /// <summary>
    /// Notes for each info line whether a scope of the element's circuit follows it, and in which
    /// colour.
    /// </summary>
    void UpdateScopeState()
    {
      for (var i = 0; i < _scopeStates.Length; i++)
      {
        _scopeStates[i] = null;
        // A missing element or circuit leaves every line null.
        if (_element?.Circuit == null)
          continue;
        foreach (var scope in _element.Circuit.Scopes)
        {
          var track = scope.FindTrack(_element, i);
          if (track == null)
            continue;
          _scopeStates[i] = track.RetentionPolicy;
          _scopeColor[i] = track.Color;
          _brightScopeColor[i] = BrightColor;
          // Stops at the first scope with a track for this line.
          break;
        }
      }
    }

    const string ReversePolarityTitle = "Reverse Polarity";

    public void Update()
    {
      UpdateScopeState();
      // Set when the title reads exactly ReversePolarityTitle.
      supportsReversePolarity = etitle == ReversePolarityTitle;
    }

    class HitRegion
    {
      public RectangleF Rect;
      public int InfoIndex;
    }
  }
}
