// Stand-in for Android.Content.Res.Resources and Resources.Theme (Mono.Android): the app's resource values, read from its embedded Resources/values.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		static Resources system;
		static Resources application;

		internal static void Reset()
		{
			application = null;
		}

		readonly bool frameworkOnly;

		Resources(bool frameworkOnly)
		{
			this.frameworkOnly = frameworkOnly;
			DisplayMetrics = new DisplayMetrics();
			Configuration = new Configuration();
			Assets = new AssetManager();
		}

		/// <summary>The framework's resources only (no app resources), as on Android.</summary>
		public static Resources System
		{
			get { return system ?? (system = new Resources(true)); }
		}

		/// <summary>The app's resources; every context of the app shares them.</summary>
		internal static Resources Application
		{
			get { return application ?? (application = new Resources(false)); }
		}

		public DisplayMetrics DisplayMetrics { get; }

		public Configuration Configuration { get; }

		internal AssetManager Assets { get; }

		public sealed class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException()
			{
			}

			public NotFoundException(string name) : base(name)
			{
			}
		}

		static NotFoundException NotFound(int id)
		{
			return new NotFoundException("Resource ID #0x" + id.ToString("x", CultureInfo.InvariantCulture));
		}

		bool Knows(int id)
		{
			string type, name;
			if (!ResourceReader.TryGetName(id, out type, out name))
				return false;
			return !frameworkOnly || ResourceReader.IsFrameworkId(id);
		}

		string Value(int id, string expectedType)
		{
			if (!Knows(id))
				throw NotFound(id);
			var raw = frameworkOnly ? null : ResourceReader.GetRawValue(id);
			if (raw == null)
			{
				string type, name;
				ResourceReader.TryGetName(id, out type, out name);
				throw new NotFoundException("Resource ID #0x" + id.ToString("x", CultureInfo.InvariantCulture) + " (" + type + "/" + name + ") has no " + expectedType + " value");
			}
			return raw;
		}

		// --- identifiers ---

		/// <summary>The id of "name" (or "type/name", "package:type/name") of type defType in package defPackage; 0 when there is none.</summary>
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			if (string.IsNullOrEmpty(name))
				return 0;
			string package = defPackage;
			string type = defType;
			string body = name;
			int colon = body.IndexOf(':');
			if (colon >= 0)
			{
				package = body.Substring(0, colon);
				body = body.Substring(colon + 1);
			}
			int slash = body.IndexOf('/');
			if (slash >= 0)
			{
				type = body.Substring(0, slash);
				body = body.Substring(slash + 1);
			}
			bool framework = package == ResourceReader.FrameworkPackage;
			if (frameworkOnly && !framework)
				return 0;
			return ResourceReader.GetId(type, body, framework ? ResourceReader.FrameworkPackage : null);
		}

		// --- strings ---

		public string GetString(int id)
		{
			var raw = Value(id, "string");
			return ResourceReader.UnescapeString(raw);
		}

		// --- numbers ---

		public float GetDimension(int id)
		{
			var raw = Value(id, "dimension");
			float pixels;
			if (!ResourceReader.TryParseDimension(raw, DisplayMetrics, out pixels))
				throw new NotFoundException("Resource ID #0x" + id.ToString("x", CultureInfo.InvariantCulture) + " is not a dimension: " + raw);
			return pixels;
		}

		public int GetDimensionPixelSize(int id)
		{
			return TypedValue.PixelSize(GetDimension(id));
		}

		// --- colours ---

		internal int GetColorArgb(int id)
		{
			var raw = Value(id, "color");
			int argb;
			if (ResourceReader.TryParseColor(raw, out argb))
				return argb;
			if (raw == "@file")
				return GetColorStateList(id).DefaultColor;
			if (raw.StartsWith("@android:color/", StringComparison.Ordinal))
				return FrameworkColor(raw.Substring("@android:color/".Length));
			throw new NotFoundException("Resource ID #0x" + id.ToString("x", CultureInfo.InvariantCulture) + " is not a color: " + raw);
		}

		static int FrameworkColor(string name)
		{
			switch (name)
			{
				case "white": return unchecked((int)0xffffffff);
				case "black": return unchecked((int)0xff000000);
				case "transparent": return 0;
				case "darker_gray": return unchecked((int)0xffaaaaaa);
				// An unknown framework colour name gives 0 (transparent) here, where Android
				// resolves any framework colour.
				default: return 0;
			}
		}

		public Color GetColor(int id)
		{
			return new Color(GetColorArgb(id));
		}

		public ColorStateList GetColorStateList(int id)
		{
			if (!Knows(id))
				throw NotFound(id);
			var document = frameworkOnly ? null : ResourceReader.LoadXml(id);
			if (document != null && document.Root != null && document.Root.Name.LocalName == "selector")
			{
				var states = new List<int[]>();
				var colors = new List<int>();
				foreach (var item in document.Root.Elements("item"))
				{
					var stateIds = new List<int>();
					int color = 0;
					foreach (var attribute in item.Attributes())
					{
						var name = attribute.Name.LocalName;
						// Other item attributes, such as alpha, are ignored here, whereas Android
						// multiplies an item's alpha into its colour.
						if (name == "color")
							color = ResolveColorText(attribute.Value);
						else if (name.StartsWith("state_", StringComparison.Ordinal))
						{
							int stateId = ResourceReader.GetId("attr", name, ResourceReader.FrameworkPackage);
							if (stateId == 0)
								stateId = StateIds.Of(name);
							stateIds.Add(attribute.Value == "false" ? -stateId : stateId);
						}
					}
					states.Add(stateIds.ToArray());
					colors.Add(color);
				}
				return new ColorStateList(states.ToArray(), colors.ToArray());
			}
			if (document != null || (!frameworkOnly && ResourceReader.GetFileName(id) != null))
				throw new NotFoundException("Resource ID #0x" + id.ToString("x", CultureInfo.InvariantCulture) + " is not a color state list");
			return new ColorStateList(new[] { new int[0] }, new[] { GetColorArgb(id) });
		}

		internal int ResolveColorText(string text)
		{
			int argb;
			if (ResourceReader.TryParseColor(text, out argb))
				return argb;
			if (text != null && text.StartsWith("@android:color/", StringComparison.Ordinal))
				return FrameworkColor(text.Substring("@android:color/".Length));
			int id = ResourceReader.ResolveReference(text, "color");
			return id == 0 ? 0 : GetColorArgb(id);
		}

		// --- drawables ---

		/// <summary>A drawable: a colour value gives a ColorDrawable of it; any other drawable is a blank placeholder.</summary>
		public Drawable GetDrawable(int id)
		{
			if (!Knows(id))
				throw NotFound(id);
			var raw = frameworkOnly ? null : ResourceReader.GetRawValue(id);
			int argb;
			if (raw != null && ResourceReader.TryParseColor(raw, out argb))
				return new ColorDrawable(new Color(argb));
			return new ColorDrawable(Color.Transparent);
		}

		/// <summary>
		/// The theme is ignored here, whereas Android uses it to resolve theme attributes in the
		/// drawable.
		/// </summary>
		public Drawable GetDrawable(int id, Theme theme)
		{
			return GetDrawable(id);
		}

		public sealed class Theme : Java.Lang.Object
		{
			readonly List<int> styles = new List<int>();

			internal Theme(Resources resources, int styleId)
			{
				Resources = resources;
				if (styleId != 0)
					styles.Add(styleId);
			}

			public Resources Resources { get; }

			/// <summary>The style ids applied to this theme, first to last.</summary>
			internal IReadOnlyList<int> Styles
			{
				get { return styles; }
			}

			/// <summary>
			/// The force flag is ignored. A later style always wins because GetAttributeValue
			/// searches from last to first, while Android lets a style with force false only fill
			/// attributes the theme does not yet define.
			/// </summary>
			public void ApplyStyle(int resId, bool force)
			{
				if (resId != 0)
					styles.Add(resId);
			}

			/// <summary>The raw value of an attribute ("colorPrimary", "android:textColor") in the theme's styles; null when unset.</summary>
			internal string GetAttributeValue(int attrId)
			{
				var name = ResourceReader.GetAttributeName(attrId);
				if (name == null)
					return null;
				bool framework = ResourceReader.IsFrameworkId(attrId);
				for (int i = styles.Count - 1; i >= 0; i--)
				{
					var items = ResourceReader.GetStyleItems(styles[i]);
					string value;
					if (framework ? items.TryGetValue("android:" + name, out value) : (items.TryGetValue(name, out value) || items.TryGetValue("android:" + name, out value)))
						return value;
				}
				return null;
			}

			public TypedArray ObtainStyledAttributes(int[] attrs)
			{
				return TypedArray.From(Resources, null, attrs, this);
			}

			/// <summary>
			/// The defStyleAttr argument is ignored here. Android looks up a default style through
			/// that theme attribute, so only defStyleRes adds a style, as the last and strongest
			/// theme style.
			/// </summary>
			public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
			{
				var theme = this;
				if (defStyleRes != 0)
				{
					theme = new Theme(Resources, 0);
					theme.styles.AddRange(styles);
					theme.styles.Add(defStyleRes);
				}
				return TypedArray.From(Resources, set, attrs, theme);
			}
		}

		static class StateIds
		{
			// Framework state attribute ids, for colour selectors.
			public static int Of(string name)
			{
				switch (name)
				{
					case "state_pressed": return 16842919;
					case "state_focused": return 16842908;
					case "state_selected": return 16842913;
					case "state_checkable": return 16842911;
					case "state_checked": return 16842912;
					case "state_enabled": return 16842910;
					case "state_activated": return 16843518;
					case "state_window_focused": return 16842909;
					default: return name.GetHashCode() & 0x7fffff | 0x1000000;
				}
			}
		}
	}
}
