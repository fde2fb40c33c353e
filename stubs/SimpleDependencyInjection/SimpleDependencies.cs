// Stand-in for SimpleDependencyInjection (namespace SimpleDependencyInjection): one registry of services by type.
// Nothing in the project registers a service, so Optional<T> never has a T to hand to the caller's action.
using System;

namespace SimpleDependencyInjection
{
	public class SimpleDependencies
	{
		public static readonly SimpleDependencies Instance = new SimpleDependencies ();

		public void Optional<T> (Action<T> action) where T : class
		{
		}
	}
}
