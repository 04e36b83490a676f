// Stand-in for Android.Support.Design.BottomNavigation.LabelVisibilityMode (Xamarin.Android.Support.Design): when the bottom bar shows item labels.
namespace Android.Support.Design.BottomNavigation
{
	public static class LabelVisibilityMode
	{
		public const int LabelVisibilityLabeled = 1;
	}
}
