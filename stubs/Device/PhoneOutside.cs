// Stand-in for the phone around the app: the hosts file that points the content service's host at this machine.
using System;
using Android.Runtime;

namespace DeviceRunner
{
	public sealed partial class Device
	{
		/// <summary>
		/// The phone's hosts file: outside services the app calls by name, played by the backend stand-in on this machine
		/// (the content service of MarketingContent/ContentApi.cs). Their requests go to the app's endpoint, with their own Host header.
		/// </summary>
		public static readonly string[] StandInHosts = { "content-service.example" };

		void MapHosts()
		{
			var port = Endpoint.Port ?? (Endpoint.Protocol == "https" ? 443 : 80);
			foreach (var host in StandInHosts)
				Platform.MapHost(host, new System.Uri(Endpoint.Protocol + "://" + Endpoint.Host + ":" + port + "/"));
		}
	}
}
