// Stand-in for Android.Net.ConnectivityManager, NetworkInfo and ConnectivityType (Mono.Android): the device's network state (connected, settable by a runner).
using Android.Content;

namespace Android.Net
{
	public class ConnectivityManager : Java.Lang.Object
	{
		public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

		internal ConnectivityManager()
		{
		}

		/// <summary>The active network: Wi-Fi unless a runner says otherwise; null when the device is offline.</summary>
		internal static NetworkInfo Active { get; set; } = new NetworkInfo(ConnectivityType.Wifi);

		public static ConnectivityManager FromContext(Context context)
		{
			return (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
		}

		public NetworkInfo ActiveNetworkInfo
		{
			get { return Active; }
		}
	}

	public class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo(ConnectivityType type)
		{
			Type = type;
		}

		public ConnectivityType Type { get; }

		public bool IsConnected
		{
			get { return true; }
		}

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
