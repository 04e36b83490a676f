// Stand-in for Android.Net.ConnectivityManager, NetworkInfo and ConnectivityType (Mono.Android): the device's network, always connected, over Wi-Fi unless a runner switches it to mobile data.
using Android.Content;

namespace Android.Net
{
	public class ConnectivityManager : Java.Lang.Object
	{
		public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

		internal ConnectivityManager()
		{
		}

		/// <summary>The network the device is on (Wi-Fi after a reset).</summary>
		internal static ConnectivityType Current = ConnectivityType.Wifi;

		public static ConnectivityManager FromContext(Context context)
		{
			return (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
		}

		public NetworkInfo ActiveNetworkInfo
		{
			get { return new NetworkInfo(Current); }
		}
	}

	public class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo(ConnectivityType type)
		{
			Type = type;
		}

		public ConnectivityType Type { get; }

		public bool IsConnectedOrConnecting
		{
			get { return true; }
		}
	}

	public enum ConnectivityType
	{
		Mobile = 0,
		Wifi = 1,
	}
}
