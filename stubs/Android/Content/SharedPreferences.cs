// Stand-in for the platform's shared preferences implementation: one XML file per name under the app's data folder (shared_prefs/NAME.xml).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content
{
	internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();

		internal static void Reset()
		{
			lock (open)
				open.Clear();
		}

		readonly object sync = new object();
		readonly string path;
		readonly Dictionary<string, string> values = new Dictionary<string, string>();

		SharedPreferences(string path)
		{
			this.path = path;
			if (File.Exists(path))
			{
				var root = XDocument.Load(path).Root;
				// Only string entries are read and written. Android's file also holds int, long,
				// boolean, float and set entries, which this stub drops and loses on the next
				// save.
				foreach (var element in root.Elements("string"))
					values[(string)element.Attribute("name")] = element.Value;
			}
		}

		/// <summary>The preferences of a name; one instance per file for the life of the process, as on Android.</summary>
		public static SharedPreferences Open(string name)
		{
			var path = Path.Combine(Platform.Directory("shared_prefs").AbsolutePath, name + ".xml");
			lock (open)
			{
				SharedPreferences preferences;
				if (!open.TryGetValue(path, out preferences))
					open[path] = preferences = new SharedPreferences(path);
				return preferences;
			}
		}

		public string GetString(string key, string defValue)
		{
			lock (sync)
			{
				string value;
				return values.TryGetValue(key, out value) ? value : defValue;
			}
		}

		public ISharedPreferencesEditor Edit()
		{
			return new Editor(this);
		}

		void Save()
		{
			var root = new XElement("map", values.OrderBy(p => p.Key, System.StringComparer.Ordinal).Select(p => new XElement("string", new XAttribute("name", p.Key), p.Value)));
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			new XDocument(root).Save(path);
		}

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences owner;
			readonly Dictionary<string, string> changes = new Dictionary<string, string>();
			bool clear;

			public Editor(SharedPreferences owner)
			{
				this.owner = owner;
			}

			public ISharedPreferencesEditor Clear()
			{
				clear = true;
				return this;
			}

			public ISharedPreferencesEditor PutString(string key, string value)
			{
				changes[key] = value;
				return this;
			}

			public ISharedPreferencesEditor Remove(string key)
			{
				changes[key] = null;
				return this;
			}

			public bool Commit()
			{
				lock (owner.sync)
				{
					if (clear)
						owner.values.Clear();
					foreach (var change in changes)
					{
						if (change.Value == null)
							owner.values.Remove(change.Key);
						else
							owner.values[change.Key] = change.Value;
					}
					owner.Save();
				}
				// This always returns true. A failed write throws from Save instead of returning
				// false as Android does.
				return true;
			}
		}
	}
}
