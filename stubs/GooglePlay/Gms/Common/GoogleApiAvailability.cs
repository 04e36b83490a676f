// Stand-in for Android.Gms.Common.GoogleApiAvailability, GooglePlayServicesUtil and ConnectionResult (Xamarin.GooglePlayServices.Basement): Google Play services are present on the device.
using Android.App;
using Android.Content;

namespace Android.Gms.Common
{
	public class GoogleApiAvailability : Java.Lang.Object
	{
		GoogleApiAvailability()
		{
		}

		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

		public int IsGooglePlayServicesAvailable(Context context)
		{
			return ConnectionResult.Success;
		}

		/// <summary>Only missing, outdated or disabled services are something the user can resolve.</summary>
		public bool IsUserResolvableError(int errorCode)
		{
			return errorCode == ConnectionResult.ServiceMissing || errorCode == ConnectionResult.ServiceVersionUpdateRequired || errorCode == ConnectionResult.ServiceDisabled;
		}
	}

	public static class GooglePlayServicesUtil
	{
		/// <summary>The dialog that asks the user to fix Google Play services.</summary>
		public static Dialog GetErrorDialog(int errorCode, Activity activity, int requestCode)
		{
			return new AlertDialog.Builder(activity)
				.SetMessage("Google Play services: error " + errorCode)
				.Create();
		}
	}

	public sealed class ConnectionResult : Java.Lang.Object
	{
		public const int Success = 0;
		public const int ServiceMissing = 1;
		public const int ServiceVersionUpdateRequired = 2;
		public const int ServiceDisabled = 3;
	}
}
