// Stand-in for Android.Content.IntentFilter (Mono.Android): the actions and categories a receiver takes.
using System.Collections.Generic;

namespace Android.Content
{
	public class IntentFilter : Java.Lang.Object
	{
		readonly List<string> actions = new List<string>();
		readonly List<string> categories = new List<string>();

		public IntentFilter()
		{
		}

		public IntentFilter(string action)
		{
			AddAction(action);
		}

		public void AddAction(string action)
		{
			if (action != null && !actions.Contains(action))
				actions.Add(action);
		}

		public void AddCategory(string category)
		{
			if (category != null && !categories.Contains(category))
				categories.Add(category);
		}

		public bool HasAction(string action)
		{
			return actions.Contains(action);
		}

		/// <summary>True when the intent's action is one of the filter's and its categories are all in the filter.</summary>
		internal bool Matches(Intent intent)
		{
			if (intent == null || !HasAction(intent.Action))
				return false;
			var wanted = intent.Categories;
			if (wanted != null)
			{
				foreach (var category in wanted)
				{
					if (!categories.Contains(category))
						return false;
				}
			}
			return true;
		}
	}
}
