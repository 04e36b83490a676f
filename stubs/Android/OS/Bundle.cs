// Stand-in for Android.OS.Bundle (Mono.Android): a plain key/value map; nothing is parcelled.
using System.Collections.Generic;

namespace Android.OS
{
	public sealed partial class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public Bundle()
		{
		}

		public Bundle(Bundle b)
		{
			if (b != null)
				foreach (var pair in b.values)
					values[pair.Key] = pair.Value;
		}

		public ICollection<string> KeySet()
		{
			// A copy here; Android's keySet is a live view of the bundle's keys.
			return new List<string>(values.Keys);
		}

		public int Size()
		{
			return values.Count;
		}

		/// <summary>The value under the key, whatever its type, or null.</summary>
		public object Get(string key)
		{
			return GetRaw(key);
		}

		internal object GetRaw(string key)
		{
			object value;
			return key != null && values.TryGetValue(key, out value) ? value : null;
		}

		internal void PutRaw(string key, object value)
		{
			values[key] = value;
		}

		T GetValue<T>(string key, T defaultValue)
		{
			object value;
			if (key != null && values.TryGetValue(key, out value) && value is T)
				return (T)value;
			return defaultValue;
		}

		/// <summary>
		/// Null keys throw here; Android's bundle accepts them.
		/// </summary>
		public void PutString(string key, string value) { values[key] = value; }
		public string GetString(string key) { return GetValue<string>(key, null); }
		public void PutBoolean(string key, bool value) { values[key] = value; }
		public bool GetBoolean(string key, bool defaultValue) { return GetValue(key, defaultValue); }
		public string GetCharSequence(string key)
		{
			var value = GetRaw(key);
			return value as string ?? (value is Java.Lang.ICharSequence c ? c.ToString() : null);
		}
	}
}
