// Stand-in for Android.Support.V4.App.ActivityCompat (Xamarin.Android.Support.Compat): permission requests answered by the platform.
using Android.App;

namespace Android.Support.V4.App
{
	public class ActivityCompat : Android.Support.V4.Content.ContextCompat
	{
		/// <summary>Asks for permissions; the answer (see Platform.GrantRequestedPermissions) comes to the activity's OnRequestPermissionsResult.</summary>
		public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
		{
			Android.Runtime.Platform.RequestPermissions(activity, permissions, requestCode);
		}
	}
}
