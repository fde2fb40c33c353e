// Stand-in for Praeclarum.UI (namespace Praeclarum.UI): the view interface the app's CircuitView declares; the app calls
// nothing of it.
namespace Praeclarum.UI
{
	public interface IView
	{
	}
}
