// Stand-in for the phone's process lifetime: the app's static state as a new process starts it, so that each launch in one test process starts afresh.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DeviceRunner
{
	/// <summary>
	/// On a phone every start of the app is a new process. Here one .NET process runs several launches, one after the
	/// other, so the static fields the app's own assemblies can change (not readonly, not constants) are recorded as the
	/// first launch starts, before any app code runs, and put back before each later launch.
	/// The Android stand-in resets its own state (Platform.Reset).
	/// </summary>
	internal static class AppProcess
	{
		static readonly string[] notApp = { "System", "Microsoft", "mscorlib", "netstandard", "Newtonsoft", "JetBrains", "SQLite", "SQLitePCL", "Mono.Android", "xunit", "DeviceRunner", "StubServer" };

		static List<KeyValuePair<FieldInfo, object>> initial;

		/// <summary>The app assembly and every assembly it brings that is not the platform, the base library or a third-party library.</summary>
		static IEnumerable<Assembly> AppAssemblies(Assembly app)
		{
			var seen = new Dictionary<string, Assembly>();
			var pending = new Stack<Assembly>();
			pending.Push(app);
			while (pending.Count > 0)
			{
				var assembly = pending.Pop();
				var name = assembly.GetName().Name;
				if (seen.ContainsKey(name))
					continue;
				seen[name] = assembly;
				foreach (var reference in assembly.GetReferencedAssemblies())
				{
					if (seen.ContainsKey(reference.Name) || notApp.Any(p => reference.Name.StartsWith(p, StringComparison.Ordinal)))
						continue;
					pending.Push(Assembly.Load(reference));
				}
			}
			return seen.Values;
		}

		static IEnumerable<Type> TypesOf(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}

		/// <summary>Records the starting values once (the first launch, before the app runs); puts them back on every later call.</summary>
		public static void Restart(Assembly app)
		{
			if (initial == null)
			{
				initial = Record(app);
				return;
			}
			foreach (var pair in initial)
				pair.Key.SetValue(null, pair.Value);
		}

		static List<KeyValuePair<FieldInfo, object>> Record(Assembly app)
		{
			var result = new List<KeyValuePair<FieldInfo, object>>();
			foreach (var assembly in AppAssemblies(app))
			{
				foreach (var type in TypesOf(assembly))
				{
					if (type.ContainsGenericParameters || type.Name.IndexOf('<') >= 0 || type.IsDefined(typeof(CompilerGeneratedAttribute), false))
						continue;
					var fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(ThreadStaticAttribute), false))
						.ToArray();
					if (fields.Length == 0)
						continue;
					try
					{
						// Reading runs the type's static constructor, as the first use in a new process would.
						foreach (var field in fields)
							result.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
					}
					catch (TypeInitializationException)
					{
						// A type that cannot start here is left to fail where the app uses it.
					}
				}
			}
			return result;
		}
	}
}
