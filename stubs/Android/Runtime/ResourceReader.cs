// Stand-in for the Android resource table (aapt output read by Mono.Android): ids from the app's Resource class, files and values from its embedded Resources/ and Assets/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Runtime
{
	/// <summary>
	/// The app's resources, as the platform reads them.
	/// Ids and names come from the int fields of the app's generated Resource class, which is found through
	/// <see cref="ResourceDesignerAttribute"/> (IsApplication = true) on a loaded assembly; framework ids come from
	/// <c>Android.Resource</c> (package "android").
	/// Files are the app assembly's embedded resources named <c>Resources/&lt;dir&gt;/&lt;file&gt;</c> (values, layout, menu,
	/// drawable, color, anim, xml, ...) and <c>Assets/&lt;path&gt;</c>.
	/// For the XML of a layout or menu by id use <see cref="LoadXml(int)"/>.
	/// </summary>
	public static class ResourceReader
	{
		public const string FrameworkPackage = "android";

		static readonly object sync = new object();
		static Assembly appAssembly;
		static Type resourceType;
		static Table app;
		static Table framework;
		static Dictionary<string, string> files;
		static Dictionary<string, XElement> values;
		static Dictionary<string, string> assets;
		static XElement manifest;

		sealed class Table
		{
			public readonly Dictionary<int, KeyValuePair<string, string>> ById = new Dictionary<int, KeyValuePair<string, string>>();
			public readonly Dictionary<string, int> ByName = new Dictionary<string, int>(StringComparer.Ordinal);
			public readonly Dictionary<string, int> ByNameIgnoreCase = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			// Attributes named by the styleables ("MoneyTextView_android_text" names the framework attribute at that index).
			public readonly Dictionary<int, string> StyleableAttributes = new Dictionary<int, string>();
		}

		static readonly Dictionary<string, string> typeNames = new Dictionary<string, string>
		{
			{ "Animation", "anim" },
			{ "Animator", "animator" },
			{ "Array", "array" },
			{ "Attribute", "attr" },
			{ "Boolean", "bool" },
			{ "Color", "color" },
			{ "Dimension", "dimen" },
			{ "Drawable", "drawable" },
			{ "Font", "font" },
			{ "Fraction", "fraction" },
			{ "Id", "id" },
			{ "Integer", "integer" },
			{ "Interpolator", "interpolator" },
			{ "Layout", "layout" },
			{ "Menu", "menu" },
			{ "Mipmap", "mipmap" },
			{ "Plurals", "plurals" },
			{ "Raw", "raw" },
			{ "String", "string" },
			{ "Style", "style" },
			{ "Styleable", "styleable" },
			{ "Transition", "transition" },
			{ "Xml", "xml" },
		};

		/// <summary>Uses the given assembly as the app (it must carry ResourceDesignerAttribute with IsApplication = true).</summary>
		public static void Initialize(Assembly assembly)
		{
			lock (sync)
			{
				appAssembly = assembly;
				resourceType = FindResourceType(assembly);
				app = null;
				files = null;
				values = null;
				assets = null;
				manifest = null;
			}
		}

		/// <summary>The app assembly (the one that carries the application's Resource class), or null while none is loaded.</summary>
		public static Assembly AppAssembly
		{
			get
			{
				EnsureApp();
				return appAssembly;
			}
		}

		/// <summary>The app's package name: the manifest's package, else the app assembly's name in lower case.</summary>
		public static string PackageName
		{
			get
			{
				var m = Manifest;
				var package = m == null ? null : (string)m.Attribute("package");
				if (!string.IsNullOrEmpty(package))
					return package;
				var assembly = AppAssembly;
				return assembly == null ? "app" : assembly.GetName().Name.ToLowerInvariant();
			}
		}

		/// <summary>The app's AndroidManifest.xml when the assembly embeds one (as "AndroidManifest.xml" or "Properties/AndroidManifest.xml"), else null.</summary>
		public static XElement Manifest
		{
			get
			{
				EnsureApp();
				if (manifest == null && appAssembly != null)
				{
					foreach (var name in appAssembly.GetManifestResourceNames())
					{
						if (name.Equals("AndroidManifest.xml", StringComparison.OrdinalIgnoreCase) || name.EndsWith("/AndroidManifest.xml", StringComparison.OrdinalIgnoreCase))
						{
							using (var stream = appAssembly.GetManifestResourceStream(name))
								manifest = XDocument.Load(stream).Root;
							break;
						}
					}
				}
				return manifest;
			}
		}

		static void EnsureApp()
		{
			if (resourceType != null)
				return;
			lock (sync)
			{
				if (resourceType != null)
					return;
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (assembly.IsDynamic)
						continue;
					var type = FindResourceType(assembly);
					if (type != null)
					{
						appAssembly = assembly;
						resourceType = type;
						return;
					}
				}
			}
		}

		static Type FindResourceType(Assembly assembly)
		{
			if (assembly == null)
				return null;
			ResourceDesignerAttribute attribute;
			try
			{
				attribute = assembly.GetCustomAttributes(typeof(ResourceDesignerAttribute), false).Cast<ResourceDesignerAttribute>().FirstOrDefault(a => a.IsApplication);
			}
			catch (Exception)
			{
				return null;
			}
			return attribute == null ? null : assembly.GetType(attribute.FullName, false);
		}

		static Table BuildTable(Type type)
		{
			var table = new Table();
			if (type == null)
				return table;
			foreach (var nested in type.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
			{
				string kind;
				if (!typeNames.TryGetValue(nested.Name, out kind))
					kind = nested.Name.ToLowerInvariant();
				if (kind == "styleable")
				{
					ReadStyleables(nested, table);
					continue;
				}
				foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
				{
					if (field.FieldType != typeof(int))
						continue;
					int id = (int)field.GetValue(null);
					var key = kind + "/" + field.Name;
					if (!table.ById.ContainsKey(id))
						table.ById[id] = new KeyValuePair<string, string>(kind, field.Name);
					table.ByName[key] = id;
					if (!table.ByNameIgnoreCase.ContainsKey(key))
						table.ByNameIgnoreCase[key] = id;
				}
			}
			return table;
		}

		static void ReadStyleables(Type styleable, Table table)
		{
			var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
			var arrays = styleable.GetFields(flags).Where(f => f.FieldType == typeof(int[])).ToDictionary(f => f.Name, f => (int[])f.GetValue(null));
			foreach (var field in styleable.GetFields(flags))
			{
				if (field.FieldType != typeof(int))
					continue;
				int index = (int)field.GetValue(null);
				foreach (var array in arrays)
				{
					if (!field.Name.StartsWith(array.Key + "_", StringComparison.Ordinal) || index < 0 || index >= array.Value.Length)
						continue;
					var name = field.Name.Substring(array.Key.Length + 1);
					if (name.StartsWith("android_", StringComparison.Ordinal))
						name = name.Substring("android_".Length);
					if (!table.StyleableAttributes.ContainsKey(array.Value[index]))
						table.StyleableAttributes[array.Value[index]] = name;
				}
			}
		}

		static Table App
		{
			get
			{
				EnsureApp();
				if (app == null)
				{
					lock (sync)
					{
						if (app == null && resourceType != null)
							app = BuildTable(resourceType);
					}
				}
				return app ?? new Table();
			}
		}

		static Table Framework
		{
			get
			{
				lock (sync)
				{
					if (framework == null)
					{
						var table = BuildTable(typeof(Android.Resource));
						// Framework fields are PascalCase; the resource names are camelCase ("selectableItemBackground", "home").
						foreach (var pair in table.ById.ToList())
						{
							var name = pair.Value.Value;
							var camel = char.ToLowerInvariant(name[0]) + name.Substring(1);
							table.ById[pair.Key] = new KeyValuePair<string, string>(pair.Value.Key, camel);
							table.ByName[pair.Value.Key + "/" + camel] = pair.Key;
						}
						framework = table;
					}
				}
				return framework;
			}
		}

		static string NormalizeName(string name)
		{
			return name.Replace('.', '_').Replace(':', '_');
		}

		static bool IsFramework(string package)
		{
			return package == FrameworkPackage;
		}

		/// <summary>The id of a resource by type ("layout", "id", "drawable", "style", ...) and name; 0 when there is none.</summary>
		public static int GetId(string type, string name, string package = null)
		{
			if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(name))
				return 0;
			var table = IsFramework(package) ? Framework : App;
			var key = type + "/" + NormalizeName(name);
			int id;
			if (table.ByName.TryGetValue(key, out id) || table.ByNameIgnoreCase.TryGetValue(key, out id))
				return id;
			return 0;
		}

		/// <summary>
		/// The id named by a reference: "@+id/name", "@id/name", "@layout/name", "@android:id/name", "?attr/name", "?android:attr/name",
		/// "type/name", "package:type/name" or a plain name (with <paramref name="defaultType"/>); also "@123". 0 when unknown.
		/// </summary>
		public static int ResolveReference(string reference, string defaultType = null)
		{
			if (string.IsNullOrEmpty(reference))
				return 0;
			string body = reference;
			string kind = defaultType;
			if (body[0] == '@' || body[0] == '?')
			{
				if (body[0] == '?' && kind == null)
					kind = "attr";
				body = body.Substring(1);
			}
			if (body.StartsWith("+", StringComparison.Ordinal))
				body = body.Substring(1);
			if (body.StartsWith("*", StringComparison.Ordinal))
				body = body.Substring(1);
			int number;
			if (int.TryParse(body, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				return number;
			string package = null;
			int slash = body.IndexOf('/');
			int colon = body.IndexOf(':');
			if (colon >= 0 && (slash < 0 || colon < slash))
			{
				package = body.Substring(0, colon);
				body = body.Substring(colon + 1);
				slash = body.IndexOf('/');
			}
			if (slash >= 0)
			{
				kind = body.Substring(0, slash);
				body = body.Substring(slash + 1);
			}
			return GetId(kind, body, package);
		}

		/// <summary>The type and name of a resource id (app or framework); false when the id is unknown.</summary>
		public static bool TryGetName(int id, out string type, out string name)
		{
			KeyValuePair<string, string> entry;
			if (App.ById.TryGetValue(id, out entry) || Framework.ById.TryGetValue(id, out entry))
			{
				type = entry.Key;
				name = entry.Value;
				return true;
			}
			string attribute;
			if (App.StyleableAttributes.TryGetValue(id, out attribute))
			{
				type = "attr";
				name = attribute;
				return true;
			}
			type = null;
			name = null;
			return false;
		}

		/// <summary>"package:type/name" of a resource id, or null.</summary>
		public static string GetFullName(int id)
		{
			string type, name;
			if (!TryGetName(id, out type, out name))
				return null;
			return (IsFrameworkId(id) ? FrameworkPackage : PackageName) + ":" + type + "/" + name;
		}

		/// <summary>True when the id belongs to the framework (Android.Resource).</summary>
		public static bool IsFrameworkId(int id)
		{
			return ((uint)id >> 24) == 0x01;
		}

		// --- files ---

		static string DirectoryType(string directory)
		{
			int dash = directory.IndexOf('-');
			return dash < 0 ? directory : directory.Substring(0, dash);
		}

		static Dictionary<string, string> Files
		{
			get
			{
				EnsureApp();
				lock (sync)
				{
					if (files == null)
					{
						var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						var qualified = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						var assetMap = new Dictionary<string, string>(StringComparer.Ordinal);
						if (appAssembly != null)
						{
							foreach (var resource in appAssembly.GetManifestResourceNames())
							{
								var name = resource.Replace('\\', '/');
								if (name.StartsWith("Assets/", StringComparison.Ordinal))
								{
									assetMap[name.Substring("Assets/".Length)] = resource;
									continue;
								}
								if (!name.StartsWith("Resources/", StringComparison.Ordinal))
									continue;
								var parts = name.Substring("Resources/".Length).Split('/');
								if (parts.Length != 2)
									continue;
								var file = parts[1];
								int dot = file.IndexOf('.');
								var baseName = dot < 0 ? file : file.Substring(0, dot);
								var key = DirectoryType(parts[0]) + "/" + NormalizeName(baseName);
								if (parts[0].IndexOf('-') < 0)
									map[key] = resource;
								else if (!qualified.ContainsKey(key))
									qualified[key] = resource;
							}
						}
						foreach (var pair in qualified)
						{
							if (!map.ContainsKey(pair.Key))
								map[pair.Key] = pair.Value;
						}
						assets = assetMap;
						files = map;
					}
				}
				return files;
			}
		}

		/// <summary>The embedded file of a resource (e.g. "Resources/layout/Login.xml"), or null.</summary>
		public static string GetFileName(int id)
		{
			string type, name;
			if (!TryGetName(id, out type, out name) || IsFrameworkId(id))
				return null;
			return GetFileName(type, name);
		}

		public static string GetFileName(string type, string name)
		{
			string resource;
			return Files.TryGetValue(type + "/" + NormalizeName(name), out resource) ? resource : null;
		}

		/// <summary>The XML file of a resource (layout, menu, anim, drawable, color, xml ...) by id, or null when it has none.</summary>
		public static XDocument LoadXml(int id)
		{
			var resource = GetFileName(id);
			if (resource == null || !resource.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
				return null;
			using (var stream = appAssembly.GetManifestResourceStream(resource))
				return XDocument.Load(stream, LoadOptions.SetLineInfo);
		}

		// --- assets ---

		/// <summary>Opens an asset (Assets/&lt;path&gt; embedded in the app assembly), or returns null.</summary>
		public static Stream OpenAsset(string path)
		{
			var map = Files == null ? null : assets;
			string resource;
			if (map == null || path == null || !map.TryGetValue(path.TrimStart('/'), out resource))
				return null;
			return appAssembly.GetManifestResourceStream(resource);
		}

		// --- values ---

		static Dictionary<string, XElement> Values
		{
			get
			{
				EnsureApp();
				lock (sync)
				{
					if (values == null)
					{
						var map = new Dictionary<string, XElement>(StringComparer.Ordinal);
						var qualified = new Dictionary<string, XElement>(StringComparer.Ordinal);
						if (appAssembly != null)
						{
							foreach (var resource in appAssembly.GetManifestResourceNames())
							{
								var name = resource.Replace('\\', '/');
								if (!name.StartsWith("Resources/values", StringComparison.Ordinal) || !name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
									continue;
								var parts = name.Substring("Resources/".Length).Split('/');
								if (parts.Length != 2 || DirectoryType(parts[0]) != "values")
									continue;
								var target = parts[0] == "values" ? map : qualified;
								XDocument document;
								using (var stream = appAssembly.GetManifestResourceStream(resource))
									document = XDocument.Load(stream);
								if (document.Root == null)
									continue;
								foreach (var element in document.Root.Elements())
									AddValue(target, element);
							}
						}
						foreach (var pair in qualified)
						{
							if (!map.ContainsKey(pair.Key))
								map[pair.Key] = pair.Value;
						}
						values = map;
					}
				}
				return values;
			}
		}

		static void AddValue(Dictionary<string, XElement> map, XElement element)
		{
			var name = (string)element.Attribute("name");
			if (name == null)
				return;
			string kind = element.Name.LocalName;
			switch (kind)
			{
				case "item":
					kind = (string)element.Attribute("type");
					if (kind == null)
						return;
					break;
				case "string-array":
				case "integer-array":
					kind = "array";
					break;
				case "declare-styleable":
				case "public":
				case "eat-comment":
				case "skip":
					return;
			}
			map[kind + "/" + NormalizeName(name)] = element;
		}

		/// <summary>The element of a value resource (&lt;color&gt;, &lt;dimen&gt;, &lt;string&gt;, &lt;style&gt;, &lt;item type=...&gt; ...) in Resources/values*, or null.</summary>
		public static XElement GetValueElement(string type, string name)
		{
			XElement element;
			return Values.TryGetValue(type + "/" + NormalizeName(name), out element) ? element : null;
		}

		public static XElement GetValueElement(int id)
		{
			string type, name;
			if (!TryGetName(id, out type, out name) || IsFrameworkId(id))
				return null;
			return GetValueElement(type, name);
		}

		/// <summary>
		/// The raw value of a resource id (its values text, following @references of the same kind), or null when the id has none.
		/// A color or drawable whose value is a file gives "@file".
		/// </summary>
		public static string GetRawValue(int id)
		{
			for (int depth = 0; depth < 16; depth++)
			{
				var element = GetValueElement(id);
				if (element == null)
				{
					return GetFileName(id) != null ? "@file" : null;
				}
				var text = element.Value.Trim();
				if (text.StartsWith("@", StringComparison.Ordinal) && !text.StartsWith("@null", StringComparison.Ordinal))
				{
					var next = ResolveReference(text);
					if (next == 0 || IsFrameworkId(next))
						return text;
					id = next;
					continue;
				}
				return text;
			}
			return null;
		}

		/// <summary>The items of a style with its parents' items underneath (explicit parent or the dotted-name parent); names as written ("android:textColor", "colorPrimary").</summary>
		public static IDictionary<string, string> GetStyleItems(int styleId)
		{
			string type, name;
			if (!TryGetName(styleId, out type, out name))
				return new Dictionary<string, string>();
			return GetStyleItems(name);
		}

		public static IDictionary<string, string> GetStyleItems(string styleName)
		{
			var result = new Dictionary<string, string>(StringComparer.Ordinal);
			var chain = new List<XElement>();
			var seen = new HashSet<string>();
			var current = styleName;
			while (current != null && seen.Add(NormalizeName(current)))
			{
				var element = GetValueElement("style", current);
				if (element == null)
					break;
				chain.Add(element);
				var parent = (string)element.Attribute("parent");
				if (parent != null)
				{
					parent = parent.Trim();
					if (parent.Length == 0 || parent.StartsWith("@android:", StringComparison.Ordinal) || parent.StartsWith("android:", StringComparison.Ordinal))
						current = null;
					else
						current = parent.StartsWith("@style/", StringComparison.Ordinal) ? parent.Substring("@style/".Length) : parent;
				}
				else
				{
					var name = (string)element.Attribute("name");
					int dot = name.LastIndexOf('.');
					current = dot > 0 ? name.Substring(0, dot) : null;
				}
			}
			for (int i = chain.Count - 1; i >= 0; i--)
			{
				foreach (var item in chain[i].Elements("item"))
				{
					var itemName = (string)item.Attribute("name");
					if (itemName != null)
						result[itemName] = item.Value.Trim();
				}
			}
			return result;
		}

		/// <summary>The name of an attribute id as it appears in XML: "text" for android:text, "leftText" for an app attribute; null when unknown.</summary>
		public static string GetAttributeName(int attrId)
		{
			string type, name;
			return TryGetName(attrId, out type, out name) ? name : null;
		}

		// --- plain value parsing ---

		/// <summary>A colour literal (#RGB, #ARGB, #RRGGBB, #AARRGGBB) as ARGB; false when the text is not one.</summary>
		public static bool TryParseColor(string text, out int argb)
		{
			argb = 0;
			if (string.IsNullOrEmpty(text) || text[0] != '#')
				return false;
			var hex = text.Substring(1);
			uint value;
			if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
				return false;
			switch (hex.Length)
			{
				case 3:
					value = 0xff000000 | Expand(value >> 8) << 16 | Expand(value >> 4) << 8 | Expand(value);
					break;
				case 4:
					value = Expand(value >> 12) << 24 | Expand(value >> 8) << 16 | Expand(value >> 4) << 8 | Expand(value);
					break;
				case 6:
					value |= 0xff000000;
					break;
				case 8:
					break;
				default:
					return false;
			}
			argb = unchecked((int)value);
			return true;
		}

		static uint Expand(uint nibble)
		{
			nibble &= 0xf;
			return nibble << 4 | nibble;
		}

		/// <summary>A dimension literal ("16dp", "14sp", "2px", "1.5dip", "3pt", "1in", "2mm", "12") in pixels; false when the text is not one.</summary>
		public static bool TryParseDimension(string text, Android.Util.DisplayMetrics metrics, out float pixels)
		{
			pixels = 0;
			if (string.IsNullOrEmpty(text))
				return false;
			text = text.Trim();
			var units = new[] { "dip", "dp", "sp", "px", "pt", "in", "mm" };
			var kinds = new[] { Android.Util.ComplexUnitType.Dip, Android.Util.ComplexUnitType.Dip, Android.Util.ComplexUnitType.Sp, Android.Util.ComplexUnitType.Px, Android.Util.ComplexUnitType.Pt, Android.Util.ComplexUnitType.In, Android.Util.ComplexUnitType.Mm };
			for (int i = 0; i < units.Length; i++)
			{
				if (text.EndsWith(units[i], StringComparison.Ordinal))
				{
					float number;
					if (!float.TryParse(text.Substring(0, text.Length - units[i].Length), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
						return false;
					pixels = Android.Util.TypedValue.ApplyDimension(kinds[i], number, metrics ?? new Android.Util.DisplayMetrics());
					return true;
				}
			}
			return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out pixels);
		}

		/// <summary>A string resource's text as Android gives it: quotes dropped, escapes (\n, \t, \', \", \@, \\uXXXX) applied.</summary>
		public static string UnescapeString(string text)
		{
			if (text == null)
				return null;
			var builder = new System.Text.StringBuilder(text.Length);
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '"')
				{
					quoted = !quoted;
					continue;
				}
				if (c == '\\' && i + 1 < text.Length)
				{
					char n = text[++i];
					switch (n)
					{
						case 'n': builder.Append('\n'); break;
						case 't': builder.Append('\t'); break;
						case 'u':
							if (i + 4 < text.Length && int.TryParse(text.Substring(i + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
							{
								builder.Append((char)code);
								i += 4;
							}
							else
								builder.Append('u');
							break;
						default: builder.Append(n); break;
					}
					continue;
				}
				if (!quoted && char.IsWhiteSpace(c))
				{
					if (builder.Length > 0 && builder[builder.Length - 1] != ' ')
						builder.Append(' ');
					continue;
				}
				builder.Append(c);
			}
			return quoted ? builder.ToString() : builder.ToString().Trim();
		}
	}
}
