// Stand-in for the platform's broadcast registry: the receivers the app registers, and the delivery of a broadcast to them and to the app's manifest receivers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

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

		/// <summary>
		/// Delivers the broadcast: a new instance of each manifest receiver ([BroadcastReceiver] with a matching [IntentFilter]),
		/// then each registered receiver whose filter takes the action; returns how many received it.
		/// </summary>
		public static int Send(Context context, Intent intent)
		{
			var receivers = Components.AppTypes(typeof(BroadcastReceiver))
				.Where(t => t.GetCustomAttribute<BroadcastReceiverAttribute>(false) != null
					&& t.GetCustomAttributes<Android.App.IntentFilterAttribute>(false).Any(f => f.Actions.Contains(intent.Action)))
				.Select(t => (BroadcastReceiver)Activator.CreateInstance(t))
				.ToList();
			lock (registered)
				receivers.AddRange(registered.Where(r => r.Item2.HasAction(intent.Action)).Select(r => r.Item1));
			foreach (var receiver in receivers)
				receiver.OnReceive(context, new Intent(intent));
			return receivers.Count;
		}
	}
}
