// Stand-in for the phone around the app (its hosts file, its network, the alarm clock, the job scheduler, system broadcasts, other apps sharing into the app): the entry points a device runner drives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android.Runtime
{
	public static partial class Platform
	{
		static readonly Dictionary<string, System.Uri> hosts = new Dictionary<string, System.Uri>(StringComparer.OrdinalIgnoreCase);
		static int shared;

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

		/// <summary>The network the device is on; a change sends the connectivity broadcast.</summary>
		public static Android.Net.ConnectivityType Network
		{
			get { return Android.Net.ConnectivityManager.Current; }
			set
			{
				Android.Net.ConnectivityManager.Current = value;
				SendBroadcast(new Intent(Android.Net.ConnectivityManager.ConnectivityAction));
			}
		}

		/// <summary>Sends a system broadcast (e.g. BOOT_COMPLETED) to the app's manifest and registered receivers; returns how many received it.</summary>
		public static int SendBroadcast(Intent intent)
		{
			return Broadcasts.Send(Application.Context, intent);
		}

		/// <summary>Every alarm the app set goes off as if its time had come (one-time alarms are then gone); returns what each one sent.</summary>
		public static IReadOnlyList<string> FireAlarms()
		{
			return AlarmManager.Fire().Select(a => a.Operation.ToString()).ToArray();
		}

		/// <summary>Every job the app scheduled runs as if its time had come; returns the job services started.</summary>
		public static IReadOnlyList<string> RunScheduledJobs()
		{
			return Android.App.Job.JobScheduler.RunScheduled().Select(j => j.Service.ClassName).ToArray();
		}

		/// <summary>
		/// Another app shares a local file into the app (ACTION_SEND, its type from the file's extension unless given, the
		/// file as a content:// stream): the app's activity whose filter takes it starts; false when none does.
		/// </summary>
		public static bool ShareIntoApp(string path, string mimeType = null)
		{
			var uri = Android.Net.Uri.Parse("content://com.android.shared/" + System.Threading.Interlocked.Increment(ref shared) + "/" + Uri.EscapeDataString(Path.GetFileName(path)));
			ContentResolver.MapContent(uri, Path.GetFullPath(path));
			var intent = new Intent(Intent.ActionSend).SetType(mimeType ?? MimeTypes.Of(path)).AddFlags(ActivityFlags.NewTask);
			intent.PutExtra(Intent.ExtraStream, uri);
			if (Components.ResolveActivity(intent) == null)
				return false;
			ActivityStack.Start(Application.Context, intent, -1, null);
			return true;
		}
	}
}
