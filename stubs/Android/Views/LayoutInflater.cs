// Stand-in for Android.Views.LayoutInflater (Mono.Android): builds view trees from the app's layout XML, framework views by tag and the app's own views by class name.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public class LayoutInflater : Java.Lang.Object
	{
		static readonly ConditionalWeakTable<Context, LayoutInflater> inflaters = new ConditionalWeakTable<Context, LayoutInflater>();
		static readonly ConcurrentDictionary<string, Type> viewTypes = new ConcurrentDictionary<string, Type>();

		readonly Context context;

		protected LayoutInflater(Context context)
		{
			this.context = context;
		}

		public static LayoutInflater From(Context context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));
			return inflaters.GetValue(context, c => new LayoutInflater(c));
		}

		public virtual Context Context
		{
			get { return context; }
		}

		public View Inflate(int resource, ViewGroup root)
		{
			return Inflate(resource, root, root != null);
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var element = XmlResources.Load(context, resource, "layout").Root;
			string source = XmlResources.Describe(context, resource);
			var attrs = XmlResources.AttributesOf(element, source);
			var view = CreateViewFromTag(element, attrs);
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
			foreach (var element in parentElement.Elements())
			{
				var group = parent as ViewGroup;
				if (group == null)
					throw new InflateException(source + ": <" + element.Name.LocalName + "> inside a view that is no ViewGroup (" + parent.GetType().Name + ")");
				var childAttrs = XmlResources.AttributesOf(element, source);
				var view = CreateViewFromTag(element, childAttrs);
				var layoutParams = group.GenerateLayoutParams(childAttrs);
				InflateChildren(element, view, source);
				// In this stub, views get no OnFinishInflate call once their children are added.
				// Android's inflater makes that call.
				group.AddView(view, layoutParams);
			}
		}

		// Creates the view of the tag through its (Context, IAttributeSet) constructor: framework views by their plain name, the others by their full class name.
		View CreateViewFromTag(XElement element, IAttributeSet attrs)
		{
			// Every element is taken as a view class in this stub. Tags such as <merge>, <include>
			// and <requestFocus> therefore end in an InflateException, whereas Android's inflater
			// handles them specially.
			string name = element.Name.LocalName;
			var type = viewTypes.GetOrAdd(name, SearchViewType);
			if (type == null)
				throw new InflateException(attrs.PositionDescription + ": Error inflating class " + name);
			var constructor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
			if (constructor == null)
				throw new InflateException("Binary XML file: Error inflating class " + name + ": no (Context, IAttributeSet) constructor");
			try
			{
				return (View)constructor.Invoke(new object[] { context, attrs });
			}
			catch (TargetInvocationException e)
			{
				throw new InflateException(attrs.PositionDescription + ": Error inflating class " + name + ": " + e.InnerException?.Message);
			}
		}

		static Type SearchViewType(string name)
		{
			var candidates = name.IndexOf('.') < 0
				? new[] { "Android.Widget." + name, "Android.Views." + name, "Android.Webkit." + name }
				: new[] { name, JavaToManagedName(name) };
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
	}

	public class InflateException : Java.Lang.RuntimeException
	{
		public InflateException(string message) : base(message)
		{
		}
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

		// The attributes of an element (namespace declarations left out), with its source and line for error messages.
		public static XmlAttributeSet AttributesOf(XElement element, string source)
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
	}
}
