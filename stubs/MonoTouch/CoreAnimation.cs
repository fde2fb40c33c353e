// Plain stand-in for the iOS host's CoreAnimation (MonoTouch.CoreAnimation): a view's layer, nothing more.
using MonoTouch.Foundation;

namespace MonoTouch.CoreAnimation
{
	public class CALayer : NSObject
	{
	}
}
