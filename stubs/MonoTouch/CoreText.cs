// Plain stand-in for the iOS host's CoreText (MonoTouch.CoreText). The app imports the namespace but calls nothing
// in it; this internal marker only keeps the namespace present so the import compiles.
namespace MonoTouch.CoreText
{
	internal static class Namespace
	{
	}
}
