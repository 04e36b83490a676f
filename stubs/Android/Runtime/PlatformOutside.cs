// Stand-in for the phone around the app (its hosts file): the entry points a device runner drives.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
	public static partial class Platform
	{
		static readonly Dictionary<string, System.Uri> hosts = new Dictionary<string, System.Uri>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// A host entry of the device, as in a phone's hosts file: the app's requests to that host name go to the address
		/// (scheme, host and port of a server on this machine) instead; null removes the entry. Entries outlive Reset.
		/// </summary>
		public static void MapHost(string host, System.Uri address)
		{
			lock (hosts)
			{
				if (address == null)
					hosts.Remove(host);
				else
					hosts[host] = address;
			}
		}

		internal static System.Uri HostAddress(string host)
		{
			lock (hosts)
				return hosts.TryGetValue(host, out var address) ? address : null;
		}
	}
}
