// Stand-in for the platform's broadcast delivery: registered and manifest receivers get matching intents on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
	internal static class Broadcasts
	{
		static readonly List<Tuple<BroadcastReceiver, IntentFilter>> registered = new List<Tuple<BroadcastReceiver, IntentFilter>>();

		internal static void Reset()
		{
			lock (registered)
				registered.Clear();
		}

		public static void Register(Context context, BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (registered)
				registered.Add(Tuple.Create(receiver, filter));
		}

		public static void Send(Context context, Intent intent)
		{
			List<BroadcastReceiver> targets;
			lock (registered)
				targets = registered.Where(r => intent.Component == null && r.Item2.Matches(intent)).Select(r => r.Item1).ToList();
			foreach (var type in Components.ResolveReceivers(intent))
				targets.Add((BroadcastReceiver)Activator.CreateInstance(type));
			var appContext = Android.App.Application.Context ?? context;
			foreach (var receiver in targets)
			{
				var target = receiver;
				new Handler(Looper.MainLooper).Post(() => target.OnReceive(appContext, intent));
			}
		}
	}
}
