// Stand-in for the phone that runs the app: other apps on it, and links that come into the app (another app's answer, a web page's redirect).
using System.Linq;
using Android.Runtime;
using Android.Webkit;

namespace DeviceRunner
{
	public sealed partial class Device
	{
		/// <summary>
		/// A link is followed: on a screen that shows a web page the page goes to it (a redirect, as a bank's page makes);
		/// otherwise another app opens it (the signing app's answer), and the app's activity whose intent filter takes it
		/// starts, or it goes on to another app.
		/// </summary>
		void OpenLink(string url)
		{
			Platform.OpenLink(url, ShownViews(TouchRoot()).OfType<WebView>().FirstOrDefault());
		}

		/// <summary>Another app is installed: its package, and the link schemes it opens.</summary>
		static void InstallApp(string argument)
		{
			string schemes;
			var package = Split(argument, out schemes);
			Platform.InstallApp(package, schemes.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries));
		}
	}
}
