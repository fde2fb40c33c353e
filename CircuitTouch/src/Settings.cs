using System;
using MonoTouch.UIKit;

namespace Circuit.Touch
{
	/// <summary>
	/// The user's settings for the main screen.
	/// </summary>
	public static class Settings
	{
		public static bool LockScreenWhenAnalyzing = false;
		public static bool FastUpdate = true;
		public static bool ShowCoachMarks = true;
	}

	public static class Globals
	{
		/// <summary>
		/// Builds for the store do not mirror to external screens.
		/// </summary>
		public static bool IsPublic = false;
		public static float EstimatedPixelsPerInch = 132;
	}

	public static class Platform
	{
		/// <summary>
		/// iOS has no native side pane: the scopes and the meter live in pads.
		/// </summary>
		public static bool HasNativeSidePane = false;
	}

	public static class Compatibility
	{
		/// <summary>
		/// The major and minor version of the running system, e.g. 7.1.
		/// </summary>
		public static double IOSVersion {
			get {
				var parts = UIDevice.CurrentDevice.SystemVersion.Split ('.');
				return double.Parse (parts [0] + (parts.Length > 1 ? "." + parts [1] : ""), System.Globalization.CultureInfo.InvariantCulture);
			}
		}
	}

	public static class AppTouch
	{
		/// <summary>
		/// How much larger the circuit is drawn on an external screen than on the device.
		/// </summary>
		public static float ExternalScale = 1;
	}

	public static class Utils
	{
		/// <summary>
		/// Reports an exception the app caught and goes on.
		/// </summary>
		public static void ReportException (Exception ex)
		{
			Console.Error.WriteLine ("Exception: " + ex);
		}
	}
}
