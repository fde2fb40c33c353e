using MonoTouch.Foundation;
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
using MonoTouch.CoreText;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CrossGraphics;
using Color = CrossGraphics.Color;

namespace Circuit.Touch
{
	/// <summary>
	/// Draws a circuit for export and print: the area given, at the scale given, into a context.
	/// </summary>
	static class ExportDrawing
	{
		/// <summary>
		/// The part of the canvas drawn: what the element draws, or the circuit's elements when cropping, with a margin;
		/// else the whole canvas.
		/// </summary>
		public static RectangleF Area (CirSim circuit, ExportOptions options, CircuitElm only)
		{
			if (only == null && !options.CropToCircuit) {
				var s = circuit.CanvasSizeInPixels;
				return new RectangleF (0, 0, s.Width, s.Height);
			}
			var g = new ExportGraphics (null, false);
			var elms = only != null ? new [] { only } : null;
			if (elms == null)
				circuit.Edit (() => elms = circuit.elmList.ToArray ());
			foreach (var elm in elms)
				elm.Draw (g);
			return RectangleF.Inflate (g.Bounds, 8, 8);
		}

		public static void Draw (CirSim circuit, ExportOptions options, CGContext context, RectangleF area, float scale, CircuitElm only)
		{
			context.SaveState ();
			context.ScaleCTM (scale, scale);
			context.TranslateCTM (-area.X, -area.Y);
			var g = new ExportGraphics (new CGGraphics { Context = context, ViewScale = scale }, options.BlackAndWhite);
			try {
				if (only != null) {
					only.Draw (g);
				} else {
					circuit.drawCircuit (g);
					if (options.Includes == ExportIncludes.All) {
						foreach (var scope in circuit.Scopes)
							scope.Draw (g);
					}
				}
			} finally {
				context.RestoreState ();
			}
		}
	}

	/// <summary>
	/// Hands each drawing call on to another surface, if there is one, every colour but white as black in black and
	/// white, and keeps the bounds of the shapes drawn.
	/// </summary>
	class ExportGraphics : IGraphics
	{
		readonly IGraphics _g;
		readonly bool _blackAndWhite;
		float _left = float.MaxValue, _top = float.MaxValue, _right = float.MinValue, _bottom = float.MinValue;

		public ExportGraphics (IGraphics g, bool blackAndWhite)
		{
			_g = g;
			_blackAndWhite = blackAndWhite;
		}

		/// <summary>
		/// What the shapes drawn span; empty when none was drawn.
		/// </summary>
		public RectangleF Bounds {
			get { return _left > _right ? RectangleF.Empty : RectangleF.FromLTRB (_left, _top, _right, _bottom); }
		}

		Color Map (Color c)
		{
			return _blackAndWhite && c != Color.White ? Color.Black : c;
		}

		/// <summary>
		/// Takes the points (x, y pairs) into the bounds, and returns the surface the call goes on to.
		/// </summary>
		IGraphics Span (params double[] xy)
		{
			for (var i = 0; i + 1 < xy.Length; i += 2) {
				_left = Math.Min (_left, (float)xy [i]);
				_right = Math.Max (_right, (float)xy [i]);
				_top = Math.Min (_top, (float)xy [i + 1]);
				_bottom = Math.Max (_bottom, (float)xy [i + 1]);
			}
			return _g;
		}

		IGraphics Span (IEnumerable<PointF> points)
		{
			return Span (points.SelectMany (p => new double[] { p.X, p.Y }).ToArray ());
		}

		public float ViewScale { get { return _g?.ViewScale ?? 1; } set { if (_g != null) _g.ViewScale = value; } }
		public long Timer { get { return _g?.Timer ?? 0; } }
		public float ClientWidth { get { return _g?.ClientWidth ?? 0; } }
		public float ClientHeight { get { return _g?.ClientHeight ?? 0; } }
		public Color DrawColor { get { return _g?.DrawColor ?? Color.Black; } set { SetColor (value); } }
		public Alignment DrawAlignment { get { return _g?.DrawAlignment ?? Alignment.Left; } set { if (_g != null) _g.DrawAlignment = value; } }

		public void SetColor (Color c) { _g?.SetColor (Map (c)); }
		public void SetFont (Font f) { _g?.SetFont (f); }
		public void Save () { _g?.Save (); }
		public void Restore () { _g?.Restore (); }
		public void Scale (float sx, float sy) { _g?.Scale (sx, sy); }
		public SizeF MeasureText (string s) { return _g?.MeasureText (s) ?? SizeF.Empty; }

		public void DrawLine (PointF a, PointF b) { Span (a.X, a.Y, b.X, b.Y)?.DrawLine (a, b); }
		public void DrawLine (Color c, PointF a, PointF b) { Span (a.X, a.Y, b.X, b.Y)?.DrawLine (Map (c), a, b); }
		public void DrawLine (Color c, double x1, double y1, double x2, double y2) { Span (x1, y1, x2, y2)?.DrawLine (Map (c), x1, y1, x2, y2); }
		public void DrawLineInt (int r, int g, int b, double x1, double y1, double x2, double y2) { DrawLine (new Color (r / 255f, g / 255f, b / 255f), x1, y1, x2, y2); }
		public void DrawThickLine (Color c, PointF a, PointF b) { Span (a.X, a.Y, b.X, b.Y)?.DrawThickLine (Map (c), a, b); }
		public void DrawPolyline (Color c, float[] xy) { Span (Array.ConvertAll (xy, v => (double)v))?.DrawPolyline (Map (c), xy); }
		public void DrawPolyline (Color c, PointF[] points) { Span (points)?.DrawPolyline (Map (c), points); }
		public void DrawPolygon (Color c, Polygon p) { Span (p.Points)?.DrawPolygon (Map (c), p); }
		public void FillPolygon (Color c, Polygon p) { Span (p.Points)?.FillPolygon (Map (c), p); }
		public void FillRect (double x, double y, double width, double height) { Span (x, y, x + width, y + height)?.FillRect (x, y, width, height); }
		public void FillSquare (Color c, RectangleF r) { Span (r.Left, r.Top, r.Right, r.Bottom)?.FillSquare (Map (c), r); }
		public void DrawOval (double x, double y, double width, double height) { Span (x, y, x + width, y + height)?.DrawOval (x, y, width, height); }
		public void FillOval (double x, double y, double width, double height) { Span (x, y, x + width, y + height)?.FillOval (x, y, width, height); }
		public void DrawText (string s, double x, double y) { Span (x, y)?.DrawText (s, x, y); }
		public void DrawString (string s, double x, double y) { Span (x, y)?.DrawString (s, x, y); }
	}
}
