// Stand-in for Android.Content.Intent (Mono.Android): an action, data, component, flags and a key/value map of extras.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		Bundle extras;
		readonly List<string> categories = new List<string>();

		public Intent()
		{
		}

		public Intent(Intent o)
		{
			// A null source gives an empty intent here, whereas Android's copy constructor throws
			// NullPointerException.
			if (o == null)
				return;
			Action = o.Action;
			Data = o.Data;
			Type = o.Type;
			Package = o.Package;
			Component = o.Component;
			// Selector is not copied in this stub, whereas Android's copy constructor copies the
			// selector as well.
			Flags = o.Flags;
			categories.AddRange(o.categories);
			if (o.extras != null)
				extras = new Bundle(o.extras);
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent(Context packageContext, Type type)
		{
			Component = new ComponentName(packageContext, type);
		}

		public Intent(Context packageContext, Java.Lang.Class cls)
		{
			Component = new ComponentName(packageContext, cls);
		}

		public string Action { get; set; }

		public Android.Net.Uri Data { get; set; }

		public string Type { get; set; }

		public string Package { get; set; }

		public ComponentName Component { get; set; }

		public ActivityFlags Flags { get; set; }

		public Intent Selector { get; set; }

		public ICollection<string> Categories
		{
			// This returns a copy, so adding to it changes nothing, whereas Android returns the
			// intent's own category set.
			get { return categories.Count == 0 ? null : categories.ToArray(); }
		}

		public Bundle Extras
		{
			get { return extras == null ? null : new Bundle(extras); }
		}

		Bundle ExtrasForWrite
		{
			get { return extras ?? (extras = new Bundle()); }
		}

		public Intent SetAction(string action)
		{
			Action = action;
			return this;
		}

		public Intent SetData(Android.Net.Uri data)
		{
			Data = data;
			Type = null;
			return this;
		}

		public Intent SetType(string type)
		{
			Type = type;
			Data = null;
			return this;
		}

		public Intent SetDataAndType(Android.Net.Uri data, string type)
		{
			Data = data;
			Type = type;
			return this;
		}

		public Intent SetComponent(ComponentName component)
		{
			Component = component;
			return this;
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent AddCategory(string category)
		{
			if (!categories.Contains(category))
				categories.Add(category);
			return this;
		}

		// --- extras ---

		public Intent PutExtra(string name, string value)
		{
			ExtrasForWrite.PutRaw(name, value);
			return this;
		}

		public Intent PutExtra(string name, int value)
		{
			ExtrasForWrite.PutRaw(name, value);
			return this;
		}

		public Intent PutExtra(string name, bool value)
		{
			ExtrasForWrite.PutRaw(name, value);
			return this;
		}

		public Intent PutExtra(string name, string[] value)
		{
			ExtrasForWrite.PutRaw(name, value);
			return this;
		}

		public Intent PutExtra(string name, Bundle value)
		{
			ExtrasForWrite.PutRaw(name, value);
			return this;
		}

		public Intent PutExtra(string name, IParcelable value)
		{
			ExtrasForWrite.PutRaw(name, value);
			return this;
		}

		public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value)
		{
			ExtrasForWrite.PutRaw(name, value == null ? null : new List<IParcelable>(value));
			return this;
		}

		public string GetStringExtra(string name)
		{
			return extras == null ? null : extras.GetRaw(name) as string;
		}

		public int GetIntExtra(string name, int defaultValue)
		{
			var value = extras == null ? null : extras.GetRaw(name);
			return value is int i ? i : defaultValue;
		}

		public Bundle GetBundleExtra(string name)
		{
			return extras == null ? null : extras.GetRaw(name) as Bundle;
		}

		public Java.Lang.Object GetParcelableExtra(string name)
		{
			return extras == null ? null : extras.GetRaw(name) as Java.Lang.Object;
		}

		// --- helpers ---

		/// <summary>An ACTION_CHOOSER intent that asks the user to pick the app for target.</summary>
		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent(ActionChooser);
			chooser.PutExtra(ExtraIntent, target);
			if (title != null)
				chooser.PutExtra(ExtraTitle, title);
			if (target != null)
				chooser.Flags = target.Flags & (ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
			return chooser;
		}

		/// <summary>
		/// An intent from a URI: "intent:...#Intent;scheme=..;package=..;action=..;component=..;category=..;S.key=value;end" is unpacked;
		/// any other URI gives ACTION_VIEW of it.
		/// </summary>
		public static Intent ParseUri(string uri, [GeneratedEnum] IntentUriType flags)
		{
			if (uri == null)
				throw new ArgumentNullException(nameof(uri));
			int marker = uri.LastIndexOf("#Intent;", StringComparison.Ordinal);
			bool intentScheme = uri.StartsWith("intent:", StringComparison.Ordinal);
			if (!intentScheme && marker < 0)
				return new Intent(ActionView, Android.Net.Uri.Parse(uri));
			var intent = new Intent(ActionView);
			string data = marker >= 0 ? uri.Substring(0, marker) : uri;
			string scheme = null;
			if (marker >= 0)
			{
				foreach (var part in uri.Substring(marker + "#Intent;".Length).Split(';'))
				{
					// Parts after end are still read here, whereas Android stops parsing at end.
					if (part == "end" || part.Length == 0)
						continue;
					int eq = part.IndexOf('=');
					if (eq < 0)
						throw new Java.Net.URISyntaxException(uri, "unknown EXTRA type");
					var key = part.Substring(0, eq);
					var value = System.Uri.UnescapeDataString(part.Substring(eq + 1));
					switch (key)
					{
						case "scheme": scheme = value; break;
						case "package": intent.Package = value; break;
						case "action": intent.Action = value; break;
						case "category": intent.AddCategory(value); break;
						case "type": intent.Type = value; break;
						case "launchFlags": intent.Flags = (ActivityFlags)Convert.ToInt32(value, value.StartsWith("0x", StringComparison.Ordinal) ? 16 : 10); break;
						case "component":
							int slash = value.IndexOf('/');
							if (slash > 0)
							{
								var cls = value.Substring(slash + 1);
								var pkg = value.Substring(0, slash);
								intent.Component = new ComponentName(pkg, cls.StartsWith(".", StringComparison.Ordinal) ? pkg + cls : cls);
							}
							break;
						default:
							// This stub skips a key with no known prefix, whereas Android throws
							// URISyntaxException. It drops an i. value that is not a number,
							// whereas Android throws NumberFormatException. B. takes only the
							// exact text true, whereas Android ignores case. Android also reads
							// b., c., d., f., l. and s. extras, which this stub skips.
							if (key.StartsWith("S.", StringComparison.Ordinal))
								intent.PutExtra(key.Substring(2), value);
							else if (key.StartsWith("i.", StringComparison.Ordinal) && int.TryParse(value, out int i))
								intent.PutExtra(key.Substring(2), i);
							else if (key.StartsWith("B.", StringComparison.Ordinal))
								intent.PutExtra(key.Substring(2), value == "true");
							break;
					}
				}
			}
			if (data.StartsWith("intent:", StringComparison.Ordinal))
			{
				data = data.Substring("intent:".Length);
				if (scheme != null)
					data = scheme + ":" + data;
			}
			if (data.Length > 0)
				intent.Data = Android.Net.Uri.Parse(data);
			return intent;
		}

		public override string ToString()
		{
			var parts = new List<string>();
			if (Action != null)
				parts.Add("act=" + Action);
			if (categories.Count > 0)
				parts.Add("cat=[" + string.Join(",", categories) + "]");
			if (Data != null)
				parts.Add("dat=" + Data);
			if (Type != null)
				parts.Add("typ=" + Type);
			if (Flags != 0)
				parts.Add("flg=0x" + ((int)Flags).ToString("x"));
			if (Package != null)
				parts.Add("pkg=" + Package);
			if (Component != null)
				parts.Add("cmp=" + Component.ClassName);
			if (extras != null && extras.Size() > 0)
				parts.Add("(has extras)");
			return "Intent { " + string.Join(" ", parts) + " }";
		}
	}

	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 0x00000001,
		GrantWriteUriPermission = 0x00000002,
		NoHistory = 0x40000000,
		SingleTop = 0x20000000,
		NewTask = 0x10000000,
		ClearTop = 0x04000000,
		ExcludeFromRecents = 0x00800000,
		ReorderToFront = 0x00020000,
		NoAnimation = 0x00010000,
		ClearTask = 0x00008000,
	}

	public enum IntentUriType
	{
		None = 0,
		Scheme = 1,
	}
}
