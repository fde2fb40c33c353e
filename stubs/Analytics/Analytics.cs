// Stand-in for the analytics service the app reports its use to; here every call does nothing.
namespace Circuit.Diagnostics
{
	public static class Analytics
	{
		public enum AddPalette { SideMenu }

		public static void TappedAddMenu (AddPalette palette) { }
		public static void SelectedWiring () { }
		public static void ClosedElementEditor () { }
		public static void LongTouchedOnElement (object element) { }
		public static void TappedMoreInfoForElement (object element) { }
		public static void DismissedPopover (string reason) { }
		public static void SawPopover (string reason) { }
	}
}
