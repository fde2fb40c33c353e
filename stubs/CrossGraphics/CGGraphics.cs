// Stand-in for the CrossGraphics drawing library (namespace CrossGraphics): CGGraphics, the IGraphics drawing into a
// CoreGraphics context. It paints nothing: every call is kept in Operations (kind, coordinates, colour, text, font),
// and, when a Context is set, handed to it too (CGContext.Record, or its Save/Restore/Scale), so a test or a run can
// read back what was drawn from either.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using MonoTouch.CoreGraphics;

namespace CrossGraphics
{
	public class CGGraphics : IGraphics
	{
		/// <summary>One drawing call. Coords are in the caller's units: x, y pairs (a rectangle is x, y, width, height).</summary>
		public class DrawOp
		{
			public string Kind;
			public float[] Coords;
			public Color Color;
			public string Text;
			public Font Font;
			public Alignment Alignment;

			public override string ToString ()
			{
				return Kind + " " + string.Join (" ", Coords.Select (c => c.ToString (System.Globalization.CultureInfo.InvariantCulture)))
					+ " " + Color + (Text != null ? " \"" + Text + "\"" : "");
			}
		}

		public readonly List<DrawOp> Operations = new List<DrawOp> ();

		readonly Stopwatch _clock = Stopwatch.StartNew ();
		readonly Stack<(Color, Font, Alignment, float)> _saved = new Stack<(Color, Font, Alignment, float)> ();
		readonly List<PointF[]> _path = new List<PointF[]> ();
		Font _font = new Font ("Helvetica", 12);

		public CGContext Context { get; set; }

		public float ViewScale { get; set; } = 1;

		public long Timer => _clock.ElapsedMilliseconds;

		public float ClientWidth => Context == null ? 0 : Context.Size.Width;
		public float ClientHeight => Context == null ? 0 : Context.Size.Height;

		public Color DrawColor { get; set; } = Color.Black;
		public Alignment DrawAlignment { get; set; }

		/// <summary>The colour Fill paints the path with.</summary>
		public Color FillStyle { get; set; }

		/// <summary>The operations of one kind, in the order drawn.</summary>
		public IEnumerable<DrawOp> OperationsOfKind (string kind)
		{
			lock (Operations)
				return Operations.Where (o => o.Kind == kind).ToList ();
		}

		/// <summary>Keeps the call in Operations and hands it to the Context (CGContext.Record with the DrawOp as its argument).</summary>
		void Add (string kind, Color c, string text, params float[] coords)
		{
			var op = Keep (kind, c, text, coords);
			if (Context != null)
				Context.Record (kind, op);
		}

		DrawOp Keep (string kind, Color c, string text, params float[] coords)
		{
			var op = new DrawOp { Kind = kind, Coords = coords, Color = c, Text = text, Font = text == null ? null : _font, Alignment = DrawAlignment };
			lock (Operations)
				Operations.Add (op);
			return op;
		}

		static float[] Flatten (IEnumerable<PointF> points)
		{
			return points.SelectMany (p => new[] { p.X, p.Y }).ToArray ();
		}

		public void SetColor (Color c)
		{
			DrawColor = c;
		}

		public void SetFont (Font f)
		{
			_font = f;
		}

		public void Save ()
		{
			Keep ("Save", DrawColor, null);
			_saved.Push ((DrawColor, _font, DrawAlignment, ViewScale));
			if (Context != null)
				Context.SaveState ();
		}

		public void Restore ()
		{
			Keep ("Restore", DrawColor, null);
			if (_saved.Count > 0)
				(DrawColor, _font, DrawAlignment, ViewScale) = _saved.Pop ();
			if (Context != null)
				Context.RestoreState ();
		}

		public void Scale (float sx, float sy)
		{
			Keep ("Scale", DrawColor, null, sx, sy);
			if (Context != null)
				Context.ScaleCTM (sx, sy);
		}

		public void DrawLine (PointF a, PointF b)
		{
			DrawLine (DrawColor, a.X, a.Y, b.X, b.Y);
		}

		public void DrawLine (Color c, PointF a, PointF b)
		{
			DrawLine (c, a.X, a.Y, b.X, b.Y);
		}

		public void DrawLine (Color c, double x1, double y1, double x2, double y2)
		{
			Add ("Line", c, null, (float)x1, (float)y1, (float)x2, (float)y2);
		}

		public void DrawLineInt (int r, int g, int b, double x1, double y1, double x2, double y2)
		{
			DrawLine (Color.FromBytes (r, g, b), x1, y1, x2, y2);
		}

		public void DrawThickLine (Color c, PointF a, PointF b)
		{
			Add ("ThickLine", c, null, a.X, a.Y, b.X, b.Y);
		}

		public void DrawPolyline (Color c, float[] xy)
		{
			Add ("Polyline", c, null, (float[])xy.Clone ());
		}

		public void DrawPolyline (Color c, PointF[] points)
		{
			DrawPolyline (c, Flatten (points));
		}

		public void DrawPolygon (Color c, Polygon p)
		{
			Add ("Polygon", c, null, Flatten (p.Points));
		}

		public void FillPolygon (Color c, Polygon p)
		{
			Add ("FillPolygon", c, null, Flatten (p.Points));
		}

		public void FillRect (double x, double y, double width, double height)
		{
			Add ("FillRect", DrawColor, null, (float)x, (float)y, (float)width, (float)height);
		}

		public void FillSquare (Color c, RectangleF r)
		{
			Add ("FillRect", c, null, r.X, r.Y, r.Width, r.Height);
		}

		public void DrawOval (double x, double y, double width, double height)
		{
			Add ("Oval", DrawColor, null, (float)x, (float)y, (float)width, (float)height);
		}

		public void FillOval (double x, double y, double width, double height)
		{
			Add ("FillOval", DrawColor, null, (float)x, (float)y, (float)width, (float)height);
		}

		public void DrawText (string s, double x, double y)
		{
			Add ("Text", DrawColor, s ?? "", (float)x, (float)y);
		}

		public void DrawString (string s, double x, double y)
		{
			DrawText (s, x, y);
		}

		/// <summary>A plain estimate: each character 0.6 of the font size wide, a line 1.2 of it high.</summary>
		public SizeF MeasureText (string s)
		{
			return new SizeF ((s ?? "").Length * _font.Size * 0.6f, _font.Size * 1.2f);
		}

		/// <summary>Starts a new path for Fill.</summary>
		public void BeginPath ()
		{
			_path.Clear ();
		}

		/// <summary>Adds a rectangle to the path.</summary>
		public void Rect (PointF location, SizeF size)
		{
			_path.Add (new[] { location, new PointF (location.X + size.Width, location.Y + size.Height) });
		}

		/// <summary>Fills the path's rectangles with FillStyle.</summary>
		public void Fill ()
		{
			foreach (var r in _path)
				Add ("FillRect", FillStyle, null, r [0].X, r [0].Y, r [1].X - r [0].X, r [1].Y - r [0].Y);
			_path.Clear ();
		}
	}
}
