// Stand-in for the platform's broadcast registry: the receivers the app registers are kept; nothing in this process sends a broadcast.
using System;
using System.Collections.Generic;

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
	}
}
