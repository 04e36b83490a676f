// Stand-in for Android.Views.LayoutInflater (Mono.Android): builds view trees from the app's layout XML, framework views by tag and the app's own views by class name.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public abstract class LayoutInflater : Java.Lang.Object
	{
		static readonly ConditionalWeakTable<Context, LayoutInflater> inflaters = new ConditionalWeakTable<Context, LayoutInflater>();
		static readonly ConcurrentDictionary<string, Type> viewTypes = new ConcurrentDictionary<string, Type>();

		readonly Context context;

		protected LayoutInflater(Context context)
		{
			this.context = context;
		}

		protected LayoutInflater(LayoutInflater original, Context newContext)
		{
			context = newContext;
			Factory = original.Factory;
			Factory2 = original.Factory2;
		}

		public static LayoutInflater From(Context context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));
			return inflaters.GetValue(context, c => new PhoneLayoutInflater(c));
		}

		public virtual Context Context
		{
			get { return context; }
		}

		public abstract LayoutInflater CloneInContext(Context newContext);

		public IFactory Factory { get; set; }

		public IFactory2 Factory2 { get; set; }

		public View Inflate(int resource, ViewGroup root)
		{
			return Inflate(resource, root, root != null);
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var document = XmlResources.Load(context, resource, "layout");
			return Inflate(document.Root, root, attachToRoot, XmlResources.Describe(context, resource));
		}

		View Inflate(XElement element, ViewGroup root, bool attachToRoot, string source)
		{
			if (element.Name.LocalName == "merge")
			{
				if (root == null || !attachToRoot)
					throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				InflateChildren(element, root, source);
				return root;
			}
			var attrs = AttributesOf(element, source);
			var view = CreateViewFromTag(root, element, attrs);
			ViewGroup.LayoutParams layoutParams = null;
			if (root != null)
			{
				layoutParams = root.GenerateLayoutParams(attrs);
				if (!attachToRoot)
					view.LayoutParameters = layoutParams;
			}
			InflateChildren(element, view, source);
			if (root != null && attachToRoot)
			{
				root.AddView(view, layoutParams);
				return root;
			}
			return view;
		}

		void InflateChildren(XElement parentElement, View parent, string source)
		{
			bool pendingFocus = false;
			foreach (var element in parentElement.Elements())
			{
				string name = element.Name.LocalName;
				switch (name)
				{
					case "requestFocus":
						pendingFocus = true;
						continue;
					case "tag":
					{
						var attrs = AttributesOf(element, source);
						var values = AttributeValues.Of(attrs);
						string id, value;
						values.TryGetValue("id", out id);
						values.TryGetValue("value", out value);
						parent.SetTag(AttributeValues.ResolveId(context, id), new Java.Lang.String(AttributeValues.ResolveString(context, value)));
						continue;
					}
					case "include":
						Include(element, parent, source);
						continue;
					case "merge":
						throw new InflateException("<merge /> must be the root element");
				}
				var group = parent as ViewGroup;
				if (group == null)
					throw new InflateException(source + ": <" + name + "> inside a view that is no ViewGroup (" + parent.GetType().Name + ")");
				var childAttrs = AttributesOf(element, source);
				var view = CreateViewFromTag(group, element, childAttrs);
				var layoutParams = group.GenerateLayoutParams(childAttrs);
				InflateChildren(element, view, source);
				group.AddView(view, layoutParams);
			}
			if (pendingFocus)
				parent.RequestFocus();
			parent.FinishInflate();
		}

		void Include(XElement element, View parent, string source)
		{
			var group = parent as ViewGroup;
			if (group == null)
				throw new InflateException("<include /> can only be used inside of a ViewGroup");
			var includeAttrs = AttributesOf(element, source);
			var includeValues = AttributeValues.Of(includeAttrs);
			string layout;
			if (!includeValues.TryGetValue("layout", out layout))
				throw new InflateException(source + ": you must specify a layout in the include tag");
			int layoutId = AttributeValues.ResolveReference(context, layout, "layout");
			if (layoutId == 0)
				throw new InflateException(source + ": you must specify a valid layout reference (" + layout + ")");
			var included = XmlResources.Load(context, layoutId, "layout").Root;
			string includedSource = XmlResources.Describe(context, layoutId);
			if (included.Name.LocalName == "merge")
			{
				InflateChildren(included, group, includedSource);
				return;
			}
			var attrs = AttributesOf(included, includedSource);
			var view = CreateViewFromTag(group, included, attrs);
			ViewGroup.LayoutParams layoutParams;
			if (includeValues.ContainsKey("layout_width") && includeValues.ContainsKey("layout_height"))
				layoutParams = group.GenerateLayoutParams(includeAttrs);
			else
				layoutParams = group.GenerateLayoutParams(attrs);
			InflateChildren(included, view, includedSource);
			string value;
			if (includeValues.TryGetValue("id", out value))
				view.Id = AttributeValues.ResolveId(context, value);
			if (includeValues.TryGetValue("visibility", out value))
				view.Visibility = AttributeValues.ParseVisibility(value);
			group.AddView(view, layoutParams);
		}

		static XmlAttributeSet AttributesOf(XElement element, string source)
		{
			var info = (IXmlLineInfo)element;
			var attrs = new XmlAttributeSet(element.Name.LocalName, source + (info.HasLineInfo() ? ":" + info.LineNumber : ""));
			foreach (var attribute in element.Attributes())
			{
				if (attribute.IsNamespaceDeclaration)
					continue;
				attrs.Add(attribute.Name.NamespaceName, attribute.Name.LocalName, attribute.Value);
			}
			return attrs;
		}

		View CreateViewFromTag(View parent, XElement element, IAttributeSet attrs)
		{
			string name = element.Name.LocalName;
			if (name == "view")
				name = attrs.ClassAttribute;
			View view = null;
			if (Factory2 != null)
				view = Factory2.OnCreateView(parent, name, context, attrs);
			if (view == null && Factory != null)
				view = Factory.OnCreateView(name, context, attrs);
			if (view == null)
				view = name.IndexOf('.') < 0 ? OnCreateView(name, attrs) : CreateView(name, null, attrs);
			return view;
		}

		protected virtual View OnCreateView(string name, IAttributeSet attrs)
		{
			return CreateView(name, "android.view.", attrs);
		}

		// Creates the view of the tag through its (Context, IAttributeSet) constructor.
		public View CreateView(string name, string prefix, IAttributeSet attrs)
		{
			var type = FindViewType(prefix == null ? name : prefix + name, name);
			if (type == null)
				throw new InflateException((attrs == null ? "" : attrs.PositionDescription + ": ") + "Error inflating class " + name);
			var constructor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
			if (constructor == null)
				throw new InflateException("Binary XML file: Error inflating class " + name + ": no (Context, IAttributeSet) constructor");
			try
			{
				return (View)constructor.Invoke(new object[] { context, attrs });
			}
			catch (TargetInvocationException e)
			{
				throw new InflateException((attrs == null ? "" : attrs.PositionDescription + ": ") + "Error inflating class " + name + ": " + e.InnerException?.Message, e.InnerException);
			}
		}

		static Type FindViewType(string fullName, string name)
		{
			return viewTypes.GetOrAdd(fullName, n => SearchViewType(n, name));
		}

		static Type SearchViewType(string fullName, string name)
		{
			var candidates = new List<string>();
			if (name.IndexOf('.') < 0)
			{
				candidates.Add("Android.Widget." + name);
				candidates.Add("Android.Views." + name);
				candidates.Add("Android.Webkit." + name);
			}
			else
			{
				candidates.Add(name);
				candidates.Add(JavaToManagedName(name));
			}
			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (var candidate in candidates)
			{
				foreach (var assembly in assemblies)
				{
					var type = assembly.GetType(candidate, false);
					if (type != null && typeof(View).IsAssignableFrom(type))
						return type;
				}
			}
			// App classes may carry a [Register] name, or be named with the Java casing of their namespace.
			foreach (var assembly in assemblies)
			{
				if (assembly.IsDynamic)
					continue;
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				foreach (var type in types)
				{
					if (!typeof(View).IsAssignableFrom(type))
						continue;
					var register = type.GetCustomAttribute<RegisterAttribute>(false);
					if (register != null && (register.Name == name || register.Name.Replace('/', '.') == name))
						return type;
					if (string.Equals(type.FullName, name, StringComparison.OrdinalIgnoreCase))
						return type;
				}
			}
			return null;
		}

		// "android.support.v7.widget.RecyclerView" to "Android.Support.V7.Widget.RecyclerView".
		internal static string JavaToManagedName(string javaName)
		{
			var parts = javaName.Split('.');
			for (int i = 0; i < parts.Length - 1; i++)
				if (parts[i].Length > 0)
					parts[i] = char.ToUpperInvariant(parts[i][0]) + parts[i].Substring(1);
			return string.Join(".", parts).Replace('$', '+');
		}

		public interface IFactory : IJavaObject
		{
			View OnCreateView(string name, Context context, IAttributeSet attrs);
		}

		public interface IFactory2 : IFactory
		{
			View OnCreateView(View parent, string name, Context context, IAttributeSet attrs);
		}
	}

	internal sealed class PhoneLayoutInflater : LayoutInflater
	{
		public PhoneLayoutInflater(Context context) : base(context)
		{
		}

		PhoneLayoutInflater(LayoutInflater original, Context newContext) : base(original, newContext)
		{
		}

		public override LayoutInflater CloneInContext(Context newContext)
		{
			return new PhoneLayoutInflater(this, newContext);
		}
	}

	public class InflateException : Java.Lang.RuntimeException
	{
		public InflateException(string message) : base(message)
		{
		}

		public InflateException(string message, Exception innerException) : base(message)
		{
			InnerCause = innerException;
		}

		public Exception InnerCause { get; }
	}

	// Layout, menu and animation XML of the app, through the resource reader (cached: resources do not change while the app runs).
	internal static class XmlResources
	{
		static readonly ConcurrentDictionary<int, XDocument> cache = new ConcurrentDictionary<int, XDocument>();

		public static string Describe(Context context, int id)
		{
			return ResourceReader.GetFullName(id) ?? "0x" + id.ToString("x8");
		}

		public static XDocument Load(Context context, int id, string type)
		{
			return cache.GetOrAdd(id, key =>
			{
				var document = ResourceReader.LoadXml(key);
				if (document == null)
					throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + key.ToString("x") + " is no " + type + " file");
				return document;
			});
		}
	}
}
