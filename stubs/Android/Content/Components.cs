// Stand-in for the platform's package manager index of the app's components (what the manifest would list): activities and services; also finds the app classes a layout names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Runtime;

namespace Android.Content
{
	internal static class Components
	{
		static readonly Dictionary<Assembly, Type[]> typesOf = new Dictionary<Assembly, Type[]>();

		/// <summary>Every concrete type of the loaded app assemblies (those that are not the platform or the base library) deriving from baseType.</summary>
		public static IEnumerable<Type> AppTypes(Type baseType)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.IsDynamic || assembly == typeof(Components).Assembly || IsFrameworkAssembly(assembly))
					continue;
				Type[] types;
				lock (typesOf)
				{
					if (!typesOf.TryGetValue(assembly, out types))
					{
						try
						{
							types = assembly.GetTypes();
						}
						catch (ReflectionTypeLoadException e)
						{
							types = e.Types.Where(t => t != null).ToArray();
						}
						catch (Exception)
						{
							types = new Type[0];
						}
						typesOf[assembly] = types;
					}
				}
				foreach (var type in types)
				{
					if (!type.IsAbstract && !type.ContainsGenericParameters && baseType.IsAssignableFrom(type))
						yield return type;
				}
			}
		}

		static bool IsFrameworkAssembly(Assembly assembly)
		{
			var name = assembly.GetName().Name;
			return name == "mscorlib" || name == "netstandard" || name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft", StringComparison.Ordinal);
		}

		/// <summary>The app type deriving from baseType whose full name or [Register] name is className, or null.</summary>
		internal static Type FindByName(string className, Type baseType)
		{
			if (className == null)
				return null;
			return AppTypes(baseType).FirstOrDefault(t => t.FullName == className || RegisteredName(t) == className);
		}

		static string RegisteredName(Type type)
		{
			var register = type.GetCustomAttribute<RegisterAttribute>(false);
			return register == null ? null : register.Name.Replace('/', '.');
		}

		static Type Explicit(Intent intent, Type baseType)
		{
			var component = intent.Component;
			if (component == null)
				return null;
			var type = component.Type ?? FindByName(component.ClassName, baseType);
			return type != null && baseType.IsAssignableFrom(type) ? type : null;
		}

		static bool FilterMatches(IntentFilterAttribute filter, Intent intent)
		{
			if (intent.Action == null || !filter.Actions.Contains(intent.Action))
				return false;
			var categories = filter.Categories ?? new string[0];
			var wanted = intent.Categories;
			if (wanted != null && wanted.Any(c => !categories.Contains(c)))
				return false;
			if (filter.DataScheme != null && (intent.Data == null || intent.Data.Scheme != filter.DataScheme))
				return false;
			if (filter.DataMimeType != null)
			{
				var type = intent.Type;
				if (type == null)
					return false;
				var pattern = filter.DataMimeType;
				if (pattern.EndsWith("/*", StringComparison.Ordinal) ? !type.StartsWith(pattern.Substring(0, pattern.Length - 1), StringComparison.Ordinal) : type != pattern)
					return false;
			}
			return true;
		}

		static IEnumerable<Type> Implicit(Intent intent, Type baseType)
		{
			if (intent.Package != null && intent.Package != ResourceReader.PackageName)
				return Enumerable.Empty<Type>();
			return AppTypes(baseType).Where(t => t.GetCustomAttributes<IntentFilterAttribute>(false).Any(f => FilterMatches(f, intent)));
		}

		/// <summary>The app activity an intent starts (explicit component, or the first whose [IntentFilter] matches); null when none of the app's does.</summary>
		public static Type ResolveActivity(Intent intent)
		{
			if (intent.Component != null)
				return Explicit(intent, typeof(Activity));
			return Implicit(intent, typeof(Activity)).FirstOrDefault();
		}

		public static Type ResolveService(Intent intent)
		{
			if (intent.Component != null)
				return Explicit(intent, typeof(Service));
			return Implicit(intent, typeof(Service)).FirstOrDefault();
		}

		/// <summary>The launcher activity: the one with [Activity(MainLauncher = true)].</summary>
		public static Type MainLauncher()
		{
			return AppTypes(typeof(Activity)).FirstOrDefault(t =>
			{
				var attribute = t.GetCustomAttribute<ActivityAttribute>(false);
				return attribute != null && attribute.MainLauncher;
			});
		}
	}
}
