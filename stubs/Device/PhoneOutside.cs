// Stand-in for the phone around the app: other apps sharing into it, the alarm clock, the job scheduler, a restart, the network, the push service's token, and the hosts file that points the content service's host at this machine.
using System;
using System.IO;
using System.Text;
using Android.App;
using Android.Content;
using Android.Net;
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

		/// <summary>Calls the backend stand-in holds until something changes (the chat's polls): the app waits on them as on any server, so they do not keep it busy.</summary>
		int CallsWaitingForNews => Server == null ? 0 : Server.WaitingPolls;

		void MapHosts()
		{
			var port = Endpoint.Port ?? (Endpoint.Protocol == "https" ? 443 : 80);
			foreach (var host in StandInHosts)
				Platform.MapHost(host, new System.Uri(Endpoint.Protocol + "://" + Endpoint.Host + ":" + port + "/"));
		}

		/// <summary>Another app shares a file into this one: "FILE" or "FILE TYPE" (the type from the extension when not given).</summary>
		void Share(string argument)
		{
			string path = argument, type = null;
			int space = argument.LastIndexOf(' ');
			if (!File.Exists(path) && space > 0)
			{
				path = argument.Substring(0, space);
				type = argument.Substring(space + 1);
			}
			if (!File.Exists(path))
				throw new CommandException("no file " + path);
			if (!Platform.ShareIntoApp(path, type))
				throw new CommandException("no screen of the app takes " + (type ?? "this file") + " (the share sheet does not list the app)");
		}

		void FireAlarms(StringBuilder output)
		{
			var fired = Platform.FireAlarms();
			if (fired.Count == 0)
				throw new CommandException("the app has set no alarm");
			foreach (var alarm in fired)
				output.Append("Alarm: ").Append(alarm).Append('\n');
		}

		void RunJobs(StringBuilder output)
		{
			var ran = Platform.RunScheduledJobs();
			if (ran.Count == 0)
				throw new CommandException("the app has scheduled no job");
			foreach (var job in ran)
				output.Append("Job: ").Append(job).Append('\n');
		}

		/// <summary>The phone restarts: the app's process ends (screens, alarms, jobs, notifications go; files stay), then the boot broadcast.</summary>
		void Boot(StringBuilder output)
		{
			var network = Platform.Network;
			StartProcess();
			if (network != Platform.Network)
				Platform.Network = network;
			int receivers = Platform.SendBroadcast(new Intent(Intent.ActionBootCompleted));
			output.Append("Broadcast: ").Append(Intent.ActionBootCompleted).Append(" (").Append(receivers).Append(" receiver(s))\n");
		}

		/// <summary>The push service drops the app's push token and tells the app's token service, which reads the new one.</summary>
		void RefreshPushToken()
		{
			Firebase.Iid.FirebaseInstanceId.Instance.DeleteInstanceId();
			if (Application.Context.StartService(new Intent(Firebase.Iid.FirebaseInstanceIdService.TokenRefreshAction)) == null)
				throw new CommandException("the app has no service for " + Firebase.Iid.FirebaseInstanceIdService.TokenRefreshAction);
		}

		void SetNetwork(string name)
		{
			switch (name.ToLowerInvariant())
			{
				case "wifi":
					Platform.Network = ConnectivityType.Wifi;
					return;
				case "mobile":
					Platform.Network = ConnectivityType.Mobile;
					return;
				default:
					throw new CommandException("usage: network wifi|mobile");
			}
		}
	}
}
