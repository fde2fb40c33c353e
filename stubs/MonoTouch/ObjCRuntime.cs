// Plain stand-in for the iOS host's ObjCRuntime (MonoTouch.ObjCRuntime): a selector is the name a method is
// exported under ([Export]); UIApplication.SendAction calls it.
namespace MonoTouch.ObjCRuntime
{
	public class Selector
	{
		public Selector (string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
