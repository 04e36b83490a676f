// Stand-in helper for Android.Util (Mono.Android): reads raw XML attribute values (references, dimensions, flags) the way the framework's inflation does.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;

namespace Android.Util
{
	internal static class AttributeValues
	{
		public static Dictionary<string, string> Of(IAttributeSet attrs)
		{
			var result = new Dictionary<string, string>();
			if (attrs == null)
				return result;
			for (int i = 0; i < attrs.AttributeCount; i++)
				result[attrs.GetAttributeName(i)] = attrs.GetAttributeValue(i);
			return result;
		}

		static Resources ResourcesOf(Context context)
		{
			if (context == null)
				context = Android.App.Application.Context;
			return context != null ? context.Resources : Resources.System;
		}

		// "@+id/name", "@id/name", "@android:id/name", "@string/name" or "@123" to a resource id; 0 when unknown.
		public static int ResolveReference(Context context, string value, string defaultType)
		{
			if (string.IsNullOrEmpty(value) || (value[0] != '@' && value[0] != '?'))
				return 0;
			return Android.Runtime.ResourceReader.ResolveReference(value, defaultType);
		}

		public static int ResolveId(Context context, string value)
		{
			int id = ResolveReference(context, value, "id");
			return id == 0 ? View.NoId : id;
		}

		public static bool IsReference(string value)
		{
			return !string.IsNullOrEmpty(value) && (value[0] == '@' || value[0] == '?');
		}

		// A text value: a string resource is read, a literal is returned unescaped.
		public static string ResolveString(Context context, string value)
		{
			if (value == null)
				return null;
			if (value.StartsWith("@string/") || value.StartsWith("@android:string/"))
			{
				int id = ResolveReference(context, value, "string");
				if (id != 0)
					return ResourcesOf(context).GetString(id);
				return value;
			}
			return Android.Runtime.ResourceReader.UnescapeString(value);
		}

		public static bool ParseBoolean(string value, bool defaultValue)
		{
			if (value == null)
				return defaultValue;
			// This stub does not look up a boolean resource reference and returns the default
			// instead. Android's inflation reads the resource's value.
			if (value.StartsWith("@bool/"))
				return defaultValue;
			if (string.Equals(value, "true", StringComparison.OrdinalIgnoreCase))
				return true;
			if (string.Equals(value, "false", StringComparison.OrdinalIgnoreCase))
				return false;
			int number;
			if (int.TryParse(value, out number))
				return number != 0;
			return defaultValue;
		}

		public static int ParseInt(string value, int defaultValue)
		{
			int number;
			if (value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				return number;
			return defaultValue;
		}

		public static float ParseFloat(string value, float defaultValue)
		{
			float number;
			if (value != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				return number;
			return defaultValue;
		}

		public static ViewStates ParseVisibility(string value)
		{
			switch (value)
			{
				case "invisible":
				case "1":
					return ViewStates.Invisible;
				case "gone":
				case "2":
					return ViewStates.Gone;
				default:
					return ViewStates.Visible;
			}
		}

		// A dimension in pixels: "12dp", "12sp", "3px", "@dimen/name"; layout sizes come from ParseLayoutSize.
		public static float ParseDimensionFloat(Context context, string value)
		{
			if (string.IsNullOrEmpty(value))
				return 0;
			if (value[0] == '@')
			{
				int id = ResolveReference(context, value, "dimen");
				return id == 0 ? 0 : ResourcesOf(context).GetDimension(id);
			}
			// In this stub, a theme attribute reference ('?') gives 0 pixels. Android resolves it
			// against the context's theme.
			if (value[0] == '?')
				return 0;
			var resources = ResourcesOf(context);
			float pixels;
			Android.Runtime.ResourceReader.TryParseDimension(value, resources != null ? resources.DisplayMetrics : null, out pixels);
			return pixels;
		}

		public static int ParseDimension(Context context, string value)
		{
			return TypedValue.PixelSize(ParseDimensionFloat(context, value));
		}

		public static int ParseLayoutSize(Context context, string value, int defaultValue)
		{
			switch (value)
			{
				case null:
					return defaultValue;
				case "match_parent":
				case "fill_parent":
					return ViewGroup.LayoutParams.MatchParent;
				case "wrap_content":
					return ViewGroup.LayoutParams.WrapContent;
				default:
					return ParseDimension(context, value);
			}
		}

		public static Color ParseColor(Context context, string value, Color defaultValue)
		{
			if (string.IsNullOrEmpty(value))
				return defaultValue;
			if (value[0] == '@')
			{
				int id = ResolveReference(context, value, "color");
				return id == 0 ? defaultValue : ResourcesOf(context).GetColor(id);
			}
			if (value[0] == '#')
			{
				try
				{
					return Color.ParseColor(value);
				}
				catch (ArgumentException)
				{
					return defaultValue;
				}
			}
			// In this stub, theme attribute references ('?') end here with the default. Android
			// takes such a color from the theme.
			return defaultValue;
		}

		// "center_vertical|left" to gravity flags.
		public static GravityFlags ParseGravity(string value, GravityFlags defaultValue)
		{
			if (string.IsNullOrEmpty(value))
				return defaultValue;
			GravityFlags result = GravityFlags.NoGravity;
			foreach (var part in value.Split('|'))
			{
				switch (part.Trim())
				{
					case "top": result |= GravityFlags.Top; break;
					case "bottom": result |= GravityFlags.Bottom; break;
					case "left": result |= GravityFlags.Left; break;
					case "right": result |= GravityFlags.Right; break;
					case "start": result |= GravityFlags.Start; break;
					case "end": result |= GravityFlags.End; break;
					case "center_vertical": result |= GravityFlags.CenterVertical; break;
					case "center_horizontal": result |= GravityFlags.CenterHorizontal; break;
					case "center": result |= GravityFlags.Center; break;
					case "fill_vertical": result |= GravityFlags.FillVertical; break;
					case "fill_horizontal": result |= GravityFlags.FillHorizontal; break;
					case "fill": result |= GravityFlags.Fill; break;
				}
			}
			return result;
		}
	}
}
