// Stand-in for the CrossGraphics drawing library (namespace CrossGraphics): a font is a family name and a size in points.
namespace CrossGraphics
{
	public class Font
	{
		public string Name { get; }
		public float Size { get; }

		public Font (string name, float size)
		{
			Name = name;
			Size = size;
		}

		public override string ToString ()
		{
			return Name + " " + Size;
		}
	}
}
