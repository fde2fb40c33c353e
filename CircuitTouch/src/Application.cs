/*
 * Hands startup to UIKit's main loop, using the delegate registered as App.
 */
using MonoTouch.UIKit;

namespace Circuit.Touch
{
    public class Application
    {
        static void Main (string[] args)
        {
            UIApplication.Main (args, null, "App");
        }
    }
}
