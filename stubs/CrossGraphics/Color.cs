// Stand-in for the CrossGraphics drawing library (namespace CrossGraphics): a colour, 0-255 per channel, made from
// 0-1 components, with the named colours the project uses (CSS/X11 values).
using System;

namespace CrossGraphics
{
	public readonly record struct Color
	{
		public int R { get; }
		public int G { get; }
		public int B { get; }
		public int A { get; }

		public Color (float r, float g, float b, float a = 1.0f)
		{
			R = ToByte (r);
			G = ToByte (g);
			B = ToByte (b);
			A = ToByte (a);
		}

		static int ToByte (float v)
		{
			return (int)Math.Round (Math.Clamp (v, 0f, 1f) * 255f);
		}

		/// <summary>A colour from 0-255 channels.</summary>
		internal static Color FromBytes (int r, int g, int b, int a = 255)
		{
			return new Color (r / 255f, g / 255f, b / 255f, a / 255f);
		}

		public static readonly Color Black = FromBytes (0, 0, 0);
		public static readonly Color White = FromBytes (255, 255, 255);
		public static readonly Color Gray = FromBytes (128, 128, 128);
		public static readonly Color LightGray = FromBytes (211, 211, 211);
		public static readonly Color Red = FromBytes (255, 0, 0);
		public static readonly Color DarkRed = FromBytes (139, 0, 0);
		public static readonly Color Green = FromBytes (0, 128, 0);
		public static readonly Color DarkGreen = FromBytes (0, 100, 0);
		public static readonly Color Blue = FromBytes (0, 0, 255);
		public static readonly Color Orange = FromBytes (255, 165, 0);
	}
}
