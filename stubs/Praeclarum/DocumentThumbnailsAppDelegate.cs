// Stand-in for Praeclarum.UI (namespace Praeclarum.UI): the application delegate the app's App derives from. App does
// its own start (FinishedLaunching, called by UIApplication.Main); the base gives it the controller it launched with.
using System.Linq;
using MonoTouch.UIKit;

namespace Praeclarum.UI
{
	public class DocumentThumbnailsAppDelegate : UIApplicationDelegate
	{
		/// <summary>The root controller of the app's window (of the first window that has one when no Window is set).</summary>
		public UIViewController LaunchingViewController {
			get {
				var w = Window ?? UIApplication.SharedApplication.Windows.FirstOrDefault (x => x.RootViewController != null);
				return w == null ? null : w.RootViewController;
			}
		}
	}
}
