// Plain stand-in for the iOS host's MonoTouch runtime (namespace MonoTouch): how the host finds the classes and
// methods the app registers by name ([Register] classes, [Export] selectors).
using System;
using System.Linq;
using System.Reflection;
using MonoTouch.Foundation;

namespace MonoTouch
{
	internal static class Registrar
	{
		/// <summary>The class registered under name in the loaded assemblies (the entry assembly included), assignable to baseType.</summary>
		public static Type FindClass (string name, Type baseType)
		{
			var asms = AppDomain.CurrentDomain.GetAssemblies ().ToList ();
			var entry = Assembly.GetEntryAssembly ();
			if (entry != null && !asms.Contains (entry))
				asms.Add (entry);
			foreach (var a in asms) {
				Type[] types;
				try { types = a.GetTypes (); }
				catch (ReflectionTypeLoadException ex) { types = ex.Types.Where (t => t != null).ToArray (); }
				foreach (var t in types) {
					var r = t.GetCustomAttribute<RegisterAttribute> (false);
					if (r != null && r.Name == name && baseType.IsAssignableFrom (t))
						return t;
				}
			}
			return null;
		}

		/// <summary>The method of type (or its bases) exported under selector, or null.</summary>
		public static MethodInfo FindExport (Type type, string selector)
		{
			for (var t = type; t != null; t = t.BaseType) {
				foreach (var m in t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					var e = m.GetCustomAttribute<ExportAttribute> ();
					if (e != null && e.Selector == selector)
						return m;
				}
			}
			return null;
		}
	}
}
