// Stand-in for Android.Content.Res.TypedArray (Mono.Android): styled attribute values, taken from an element's attributes, its style and the theme.
using System;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
	public class TypedArray : Java.Lang.Object
	{
		readonly Resources resources;
		readonly string[] raw;

		TypedArray(Resources resources, string[] raw)
		{
			this.resources = resources;
			this.raw = raw;
		}

		/// <summary>
		/// For each attribute id: the element's own attribute of that name (names kept without prefix), else the item of the element's
		/// style="@style/..." attribute, else the theme's value.
		/// </summary>
		internal static TypedArray From(Resources resources, IAttributeSet set, int[] attrs, Resources.Theme theme)
		{
			attrs = attrs ?? new int[0];
			var values = new string[attrs.Length];
			System.Collections.Generic.IDictionary<string, string> style = null;
			if (set != null)
			{
				for (int i = 0; i < set.AttributeCount; i++)
				{
					if (set.GetAttributeName(i) == "style")
					{
						int styleId = ResourceReader.ResolveReference(set.GetAttributeValue(i), "style");
						if (styleId != 0)
							style = ResourceReader.GetStyleItems(styleId);
					}
				}
			}
			for (int index = 0; index < attrs.Length; index++)
			{
				var name = ResourceReader.GetAttributeName(attrs[index]);
				if (name == null)
					continue;
				string value = null;
				if (set != null)
				{
					for (int i = 0; i < set.AttributeCount; i++)
					{
						if (set.GetAttributeName(i) == name)
						{
							value = set.GetAttributeValue(i);
							break;
						}
					}
				}
				if (value == null && style != null && !style.TryGetValue(name, out value))
					style.TryGetValue("android:" + name, out value);
				if (value == null && theme != null)
					value = theme.GetAttributeValue(attrs[index]);
				values[index] = value;
			}
			return new TypedArray(resources, values);
		}

		string Raw(int index)
		{
			if (index < 0 || index >= raw.Length)
				return null;
			var value = raw[index];
			if (value == null || value == "@null")
				return null;
			// A theme attribute reference ("?attr/name") is not followed here.
			if (value.StartsWith("?", StringComparison.Ordinal))
				return null;
			return value;
		}

		public string GetString(int index)
		{
			var value = Raw(index);
			if (value == null)
				return null;
			if (value.StartsWith("@", StringComparison.Ordinal))
			{
				int id = ResourceReader.ResolveReference(value, "string");
				string type, name;
				if (id != 0 && ResourceReader.TryGetName(id, out type, out name) && type == "string")
					return resources.GetString(id);
				return value;
			}
			return ResourceReader.UnescapeString(value);
		}

		public string GetText(int index)
		{
			return GetString(index);
		}

		public bool GetBoolean(int index, bool defValue)
		{
			return AttributeValues.ParseBoolean(Resolve(index, "bool"), defValue);
		}

		public int GetInteger(int index, int defValue)
		{
			return AttributeValues.ParseInt(Resolve(index, "integer"), defValue);
		}

		public int GetInt(int index, int defValue)
		{
			return GetInteger(index, defValue);
		}

		public int GetDimensionPixelSize(int index, int defValue)
		{
			var value = Resolve(index, "dimen");
			float f;
			// A value that is set but is not a dimension gives defValue here, where Android
			// throws.
			if (value == null || !ResourceReader.TryParseDimension(value, resources.DisplayMetrics, out f))
				return defValue;
			return TypedValue.PixelSize(f);
		}

		public int GetResourceId(int index, int defValue)
		{
			var value = Raw(index);
			if (value == null || !value.StartsWith("@", StringComparison.Ordinal))
				return defValue;
			int id = ResourceReader.ResolveReference(value);
			return id == 0 ? defValue : id;
		}

		/// <summary>The literal value at index, following a "@type/name" reference to its values text.</summary>
		string Resolve(int index, string type)
		{
			var value = Raw(index);
			if (value == null || !value.StartsWith("@", StringComparison.Ordinal))
				return value;
			int id = ResourceReader.ResolveReference(value, type);
			return id == 0 ? null : ResourceReader.GetRawValue(id);
		}

		/// <summary>
		/// This does nothing here. On Android a recycled array must not be used again, and
		/// recycling it twice throws.
		/// </summary>
		public void Recycle()
		{
		}
	}
}
