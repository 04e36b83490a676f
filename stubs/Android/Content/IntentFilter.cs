// Stand-in for Android.Content.IntentFilter (Mono.Android): the actions a receiver takes.
using System.Collections.Generic;

namespace Android.Content
{
	public class IntentFilter : Java.Lang.Object
	{
		readonly List<string> actions = new List<string>();

		public IntentFilter()
		{
		}

		public IntentFilter(string action)
		{
			AddAction(action);
		}

		public void AddAction(string action)
		{
			// A null action is skipped here, where Android throws.
			if (action != null && !actions.Contains(action))
				actions.Add(action);
		}

		internal bool HasAction(string action)
		{
			return actions.Contains(action);
		}
	}
}
