// Stand-in for SimpleDependencyInjection (namespace SimpleDependencyInjection): one registry of services by type.
// Optional<T> hands the registered T to the caller's action and does nothing when none is registered.
using System;
using System.Collections.Generic;

namespace SimpleDependencyInjection
{
	public class SimpleDependencies
	{
		public static readonly SimpleDependencies Instance = new SimpleDependencies ();

		readonly Dictionary<Type, object> _services = new Dictionary<Type, object> ();

		/// <summary>Makes service the T that Optional&lt;T&gt; hands out; null removes it.</summary>
		public void Register<T> (T service) where T : class
		{
			lock (_services) {
				if (service == null)
					_services.Remove (typeof (T));
				else
					_services [typeof (T)] = service;
			}
		}

		public void Optional<T> (Action<T> action) where T : class
		{
			object service;
			lock (_services)
				_services.TryGetValue (typeof (T), out service);
			if (service != null)
				action ((T)service);
		}
	}
}
