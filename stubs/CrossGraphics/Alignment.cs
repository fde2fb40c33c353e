// Stand-in for the CrossGraphics drawing library (namespace CrossGraphics): how text lines up with the point it is drawn at.
namespace CrossGraphics
{
	public enum Alignment
	{
		Left,
		Center,
		Right,
	}
}
