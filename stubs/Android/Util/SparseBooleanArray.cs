// Stand-in for Android.Util.SparseBooleanArray (Mono.Android): int keys to booleans, kept in key order.
using System.Collections.Generic;

namespace Android.Util
{
	public class SparseBooleanArray : Java.Lang.Object
	{
		readonly SortedList<int, bool> values = new SortedList<int, bool>();

		public SparseBooleanArray()
		{
		}

		public bool Get(int key)
		{
			return Get(key, false);
		}

		public bool Get(int key, bool valueIfKeyNotFound)
		{
			bool value;
			return values.TryGetValue(key, out value) ? value : valueIfKeyNotFound;
		}

		public void Put(int key, bool value)
		{
			values[key] = value;
		}
	}
}
