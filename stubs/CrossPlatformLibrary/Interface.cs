// Stand-in for CrossPlatformLibrary (namespace CrossPlatformLibrary.Interface): the project's element files import the
// namespace but call nothing of it, so it holds only this empty marker, which lets the namespace exist.
namespace CrossPlatformLibrary.Interface
{
	static class NamespaceMarker
	{
	}
}
