// Stand-in for the CrossGraphics drawing library (namespace CrossGraphics): IGraphics is the surface the simulator
// draws through. Lines, text and fills take the current colour (SetColor / DrawColor, one value) unless given one.
using System.Drawing;

namespace CrossGraphics
{
	public interface IGraphics
	{
		/// <summary>The zoom of the view drawn into.</summary>
		float ViewScale { get; set; }

		/// <summary>Milliseconds since the surface was made.</summary>
		long Timer { get; }

		float ClientWidth { get; }
		float ClientHeight { get; }

		Color DrawColor { get; set; }
		Alignment DrawAlignment { get; set; }

		void SetColor (Color c);
		void SetFont (Font f);

		void Save ();
		void Restore ();
		void Scale (float sx, float sy);

		void DrawLine (PointF a, PointF b);
		void DrawLine (Color c, PointF a, PointF b);
		void DrawLine (Color c, double x1, double y1, double x2, double y2);
		void DrawLineInt (int r, int g, int b, double x1, double y1, double x2, double y2);
		void DrawThickLine (Color c, PointF a, PointF b);

		/// <summary>Lines through the points given as x, y pairs.</summary>
		void DrawPolyline (Color c, float[] xy);
		void DrawPolyline (Color c, PointF[] points);

		void DrawPolygon (Color c, Polygon p);
		void FillPolygon (Color c, Polygon p);
		void FillRect (double x, double y, double width, double height);
		void FillSquare (Color c, RectangleF r);
		void DrawOval (double x, double y, double width, double height);
		void FillOval (double x, double y, double width, double height);

		/// <summary>Text at x, y in the current colour and font, lined up by DrawAlignment.</summary>
		void DrawText (string s, double x, double y);
		void DrawString (string s, double x, double y);
		SizeF MeasureText (string s);
	}
}
