// Plain stand-in for the iOS host's Foundation (MonoTouch.Foundation): NSObject, the main run loop with its timers,
// notifications, and the few data types the app passes around. Not a re-implementation of Foundation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace MonoTouch.Foundation
{
	/// <summary>Names a class to the host, as the Objective-C runtime sees it ("App" for the app delegate).</summary>
	[AttributeUsage (AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name) { Name = name; }
		public string Name { get; private set; }
	}

	/// <summary>Names a method to the host by its selector; bar items and menus call it through that name.</summary>
	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Property)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute (string selector) { Selector = selector; }
		public string Selector { get; private set; }
	}

	public class NSObject : IDisposable
	{
		static long _lastHandle;

		/// <summary>The host's OS version the stand-in reports; the app's host classes read it as an inherited IOSVersion.</summary>
		public static double IOSVersion = 8.0;

		public NSObject ()
		{
			Handle = new IntPtr (Interlocked.Increment (ref _lastHandle));
		}

		public IntPtr Handle { get; private set; }

		public virtual string AccessibilityLabel { get; set; }

		/// <summary>Runs a on the main loop and waits for it; inline when called on the main thread or when no loop runs.</summary>
		public void InvokeOnMainThread (Action a)
		{
			NSRunLoop.Main.Invoke (a);
		}

		/// <summary>Queues a on the main loop and returns at once.</summary>
		public void BeginInvokeOnMainThread (Action a)
		{
			NSRunLoop.Main.Post (a);
		}

		/// <summary>The stand-in holds nothing native, so there is nothing to release.</summary>
		public void Dispose ()
		{
		}
	}

	public class NSDate : NSObject
	{
		public DateTime Time { get; private set; }

		public static NSDate FromTimeIntervalSinceNow (double secs)
		{
			return new NSDate { Time = DateTime.UtcNow.AddSeconds (secs) };
		}
	}

	/// <summary>
	/// The main loop: runs posted actions (InvokeOnMainThread/BeginInvokeOnMainThread) and due NSTimers in order on the
	/// thread that runs it, and after each round lays out and draws the windows' views that asked for it.
	/// UIApplication.Main runs it; a test can run it for a while with NSRunLoop.Main.RunUntil.
	/// </summary>
	public class NSRunLoop : NSObject
	{
		public static readonly NSRunLoop Main = new NSRunLoop ();

		readonly object _lock = new object ();
		readonly Queue<Action> _posted = new Queue<Action> ();
		readonly List<NSTimer> _timers = new List<NSTimer> ();
		Thread _thread;

		/// <summary>Raised after each round of work; UIKit draws the views that need it here.</summary>
		internal static event Action RoundDone;

		internal bool IsMainThread {
			get { return _thread == null || _thread == Thread.CurrentThread; }
		}

		internal void Post (Action a)
		{
			lock (_lock) {
				_posted.Enqueue (a);
				Monitor.PulseAll (_lock);
			}
		}

		internal void Invoke (Action a)
		{
			if (IsMainThread) {
				a ();
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim ()) {
				Post (() => {
					try { a (); }
					catch (Exception ex) { error = ex; }
					finally { done.Set (); }
				});
				done.Wait ();
			}
			if (error != null)
				throw error;
		}

		internal void AddTimer (NSTimer t)
		{
			lock (_lock) {
				_timers.Add (t);
				Monitor.PulseAll (_lock);
			}
		}

		internal void RemoveTimer (NSTimer t)
		{
			lock (_lock) {
				_timers.Remove (t);
			}
		}

		/// <summary>Runs the loop on the calling thread until the date has passed.</summary>
		public void RunUntil (NSDate date)
		{
			Run (date.Time);
		}

		internal void Run (DateTime until)
		{
			var outer = _thread;
			_thread = Thread.CurrentThread;
			try {
				while (true) {
					var work = new List<Action> ();
					var ended = false;
					lock (_lock) {
						var now = DateTime.UtcNow;
						if (now >= until) {
							// What waits on the loop when it ends is run once, so no caller stays blocked.
							ended = true;
							if (outer == null) {
								work.AddRange (_posted);
								_posted.Clear ();
							}
						}
						while (!ended && _posted.Count > 0)
							work.Add (_posted.Dequeue ());
						foreach (var t in _timers.Where (t => !ended && t.FireDate <= now).OrderBy (t => t.FireDate).ToList ())
							work.Add (t.Tick);
						if (work.Count == 0 && !ended) {
							var next = _timers.Count > 0 ? _timers.Min (t => t.FireDate) : until;
							if (next > until)
								next = until;
							var wait = next - now;
							Monitor.Wait (_lock, wait > TimeSpan.FromSeconds (1) ? TimeSpan.FromSeconds (1) : wait);
							continue;
						}
					}
					if (ended)
						_thread = outer;
					foreach (var a in work)
						a ();
					if (ended)
						return;
					var d = RoundDone;
					if (d != null)
						d ();
				}
			}
			finally {
				_thread = outer;
			}
		}
	}

	/// <summary>A repeating timer on the main loop.</summary>
	public class NSTimer : NSObject
	{
		readonly Action _action;
		readonly double _interval;

		internal DateTime FireDate { get; private set; }
		bool IsValid { get; set; }

		NSTimer (double seconds, Action action)
		{
			_interval = Math.Max (seconds, 0.001);
			_action = action;
			IsValid = true;
			FireDate = DateTime.UtcNow.AddSeconds (_interval);
			NSRunLoop.Main.AddTimer (this);
		}

		public static NSTimer CreateRepeatingScheduledTimer (double seconds, Action action)
		{
			return new NSTimer (seconds, action);
		}

		/// <summary>The loop's firing: the next one is due an interval later.</summary>
		internal void Tick ()
		{
			FireDate = DateTime.UtcNow.AddSeconds (_interval);
			Fire ();
		}

		/// <summary>Runs the action now, leaving the timer's schedule as it is.</summary>
		public void Fire ()
		{
			if (IsValid)
				_action ();
		}

		public void Invalidate ()
		{
			IsValid = false;
			NSRunLoop.Main.RemoveTimer (this);
		}
	}

	public class NSNotification : NSObject
	{
		public NSNotification (NSObject obj)
		{
			Object = obj;
		}

		public NSObject Object { get; private set; }
	}

	public class NSNotificationCenter : NSObject
	{
		public static readonly NSNotificationCenter DefaultCenter = new NSNotificationCenter ();

		class Observer : NSObject
		{
			public string Name;
			public Action<NSNotification> Handler;
		}

		readonly List<Observer> _observers = new List<Observer> ();

		public NSObject AddObserver (string name, Action<NSNotification> handler)
		{
			var o = new Observer { Name = name, Handler = handler };
			lock (_observers)
				_observers.Add (o);
			return o;
		}

		public void RemoveObserver (NSObject observer)
		{
			lock (_observers)
				_observers.Remove (observer as Observer);
		}

		/// <summary>Calls the observers of the name at once, on the caller's thread.</summary>
		public void PostNotificationName (string name, NSObject obj)
		{
			List<Observer> os;
			lock (_observers)
				os = _observers.Where (o => o.Name == name).ToList ();
			var n = new NSNotification (obj);
			foreach (var o in os)
				o.Handler (n);
		}
	}

	public class NSSet : NSObject, IEnumerable<NSObject>
	{
		readonly NSObject[] _items;

		public NSSet (params NSObject[] items)
		{
			_items = items.Distinct ().ToArray ();
		}

		public NSObject AnyObject {
			get { return _items.FirstOrDefault (); }
		}

		public IEnumerator<NSObject> GetEnumerator ()
		{
			return ((IEnumerable<NSObject>)_items).GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
	}

	public class NSIndexPath : NSObject
	{
		public int Section { get; private set; }
		public int Row { get; private set; }

		public static NSIndexPath FromRowSection (int row, int section)
		{
			return new NSIndexPath { Row = row, Section = section };
		}
	}

	public class NSIndexSet : NSObject
	{
		public int Index { get; private set; }

		public static NSIndexSet FromIndex (int index)
		{
			return new NSIndexSet { Index = index };
		}
	}

	public class NSData : NSObject
	{
		protected List<byte> _bytes = new List<byte> ();

		/// <summary>The file's bytes, or null when there is no such file.</summary>
		public static NSData FromFile (string path)
		{
			if (!File.Exists (path))
				return null;
			var d = new NSData ();
			d._bytes.AddRange (File.ReadAllBytes (path));
			return d;
		}

		public static NSData FromArray (byte[] bytes)
		{
			var d = new NSData ();
			d._bytes.AddRange (bytes);
			return d;
		}

		public byte[] ToArray ()
		{
			return _bytes.ToArray ();
		}
	}

	public class NSError : NSObject
	{
	}

	public class NSMutableData : NSData
	{
		public void AppendBytes (byte[] bytes)
		{
			_bytes.AddRange (bytes);
		}
	}

	public class NSString : NSObject
	{
		public NSString (string s) { Value = s; }
		public string Value { get; private set; }
		public static implicit operator string (NSString s) { return s == null ? null : s.Value; }
	}

	public class NSUrl : NSObject
	{
		public string Path { get; private set; }

		public static NSUrl FromFilename (string path)
		{
			return new NSUrl { Path = path };
		}
	}

	public class NSDictionary : NSObject
	{
		protected readonly Dictionary<NSObject, NSObject> _items = new Dictionary<NSObject, NSObject> ();

		public NSObject this [NSObject key] {
			get { NSObject v; return key != null && _items.TryGetValue (key, out v) ? v : null; }
			set { _items [key] = value; }
		}
	}

	public class NSMutableDictionary : NSDictionary
	{
	}

	/// <summary>Nothing to release here; kept so code written for the host's memory pools runs.</summary>
	public class NSAutoreleasePool : NSObject
	{
	}
}
