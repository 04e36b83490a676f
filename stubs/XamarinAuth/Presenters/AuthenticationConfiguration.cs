// Stand-in for Xamarin.Auth.Presenters.XamarinAndroid.AuthenticationConfiguration (Xamarin.Auth): sets up the Android presenters of sign-in pages.
namespace Xamarin.Auth.Presenters.XamarinAndroid
{
	public static class AuthenticationConfiguration
	{
		/// <summary>The activity the presenters were set up with, or null before Init.</summary>
		public static global::Android.App.Activity Activity { get; private set; }

		public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
		{
			Activity = activity;
		}
	}
}
