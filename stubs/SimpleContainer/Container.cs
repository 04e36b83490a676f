// Stand-in for the DI container used by the app: the container itself, built over the types it is given.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using SimpleContainer.Configuration;
using SimpleContainer.Infection;
using SimpleContainer.Interface;

namespace SimpleContainer
{
	/// <summary>
	/// Builds services from the scanned types. Get, dependencies, IEnumerable&lt;T&gt;, Lazy&lt;T&gt; and
	/// [Inject] give the one instance per implementation type of this container; Create, Func&lt;T&gt;,
	/// Func&lt;object, T&gt; and Func&lt;Type, T&gt; build a new one. An interface or abstract class
	/// resolves to its only implementation among the scanned types; a concrete class to itself.
	/// Open generic classes are closed where a closed service needs them, and "invoker" classes that
	/// implement a plain interface are closed once for every scanned type that fits the generic
	/// parameter of their constructor. Configurators (IServiceConfigurator&lt;T&gt;) among the scanned
	/// types are built by the container and run once, the first time T is needed.
	/// </summary>
	public class Container : IContainer
	{
		private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private readonly Type[] types;
		private readonly ConfigurationContext context;
		private readonly Dictionary<Type, object> boundInstances = new Dictionary<Type, object>();
		private readonly Dictionary<Type, List<Type>> configurators = new Dictionary<Type, List<Type>>();
		private readonly Dictionary<Type, ServiceBinding> bindings = new Dictionary<Type, ServiceBinding>();
		private readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();
		private readonly Dictionary<Type, Type[]> implementations = new Dictionary<Type, Type[]>();
		private readonly HashSet<Type> configuring = new HashSet<Type>();
		private readonly List<Type> building = new List<Type>();
		private readonly object sync = new object();

		/// <param name="types">The types to scan for implementations and configurators; also AllTypes.</param>
		/// <param name="settings">Reads settings for configurators: (settings type, key or null) to the value.</param>
		/// <param name="profile">The profile type (an IProfile) that ConfigurationContext.ProfileIs checks.</param>
		/// <param name="instances">Objects given up front; each answers for its own exact type.</param>
		public Container(IEnumerable<Type> types, Func<Type, string, object> settings, Type profile, params object[] instances)
		{
			this.types = types.Distinct().ToArray();
			context = new ConfigurationContext(settings, profile);
			foreach (var instance in instances)
				boundInstances[instance.GetType()] = instance;
			foreach (var type in this.types.Where(IsConcrete))
				foreach (var face in type.GetInterfaces())
					if (face.IsGenericType && face.GetGenericTypeDefinition() == typeof(IServiceConfigurator<>))
					{
						var service = face.GetGenericArguments()[0];
						if (!configurators.TryGetValue(service, out var list))
							configurators[service] = list = new List<Type>();
						list.Add(type);
					}
		}

		public IEnumerable<Type> AllTypes => types;

		public T Get<T>()
		{
			return (T)Produce(typeof(T), null, null, false);
		}

		public object Create(Type type)
		{
			return Produce(type, null, null, true);
		}

		public T Create<T>(IEnumerable<string> contracts, object arguments)
		{
			return (T)Produce(typeof(T), null, arguments, true);
		}

		public IEnumerable<Type> GetImplementationsOf(Type type)
		{
			var result = types.Where(x => IsConcrete(x) && (type.IsGenericTypeDefinition
				? Supertypes(x).Any(s => s.IsGenericType && s.GetGenericTypeDefinition() == type)
				: type.IsAssignableFrom(x))).ToList();
			if (IsConcrete(type) && !result.Contains(type))
				result.Add(type);
			return result;
		}

		public void BuildUp(object target, IEnumerable<string> contracts)
		{
			lock (sync)
			{
				var consumer = target.GetType();
				for (var type = consumer; type != null; type = type.BaseType)
				{
					foreach (var field in type.GetFields(Declared))
						if (field.IsDefined(typeof(InjectAttribute), false))
							field.SetValue(target, Produce(field.FieldType, consumer, null, false));
					foreach (var property in type.GetProperties(Declared))
						if (property.IsDefined(typeof(InjectAttribute), false))
							property.SetValue(target, Produce(property.PropertyType, consumer, null, false));
				}
			}
		}

		/// <summary>
		/// The service for the consumer (the type whose constructor or field asks, null from the
		/// outside): a new instance when fresh, else the container's one.
		/// </summary>
		private object Produce(Type service, Type consumer, object arguments, bool fresh)
		{
			lock (sync)
			{
				if (boundInstances.TryGetValue(service, out var bound))
					return bound;
				var binding = GetBinding(service);
				if (binding != null && binding.HasInstance)
					return binding.Instance;
				if (binding != null && binding.Factory != null)
					return binding.Factory(this, consumer);
				if (service == typeof(IContainer))
					return this;
				if (service.IsGenericType)
				{
					var definition = service.GetGenericTypeDefinition();
					var argument = service.GetGenericArguments();
					if (definition == typeof(IEnumerable<>))
						return Call(nameof(All), argument[0], consumer);
					if ((definition == typeof(Lazy<>) || definition == typeof(Func<>)) && !IsBuildable(argument[0])
						&& !configurators.ContainsKey(argument[0]) && !boundInstances.ContainsKey(argument[0]))
						throw Error(service, consumer, "nothing can build " + Describe(argument[0]) + "; a configurator must supply it");
					if (definition == typeof(Lazy<>))
						return Call(nameof(MakeLazy), argument[0], consumer);
					if (definition == typeof(Func<>))
						return Call(nameof(MakeFunc), argument[0], consumer);
					if (definition == typeof(Func<,>) && argument[0] == typeof(object))
						return Call(nameof(MakeFuncWithArguments), argument[1], consumer);
					if (definition == typeof(Func<,>) && argument[0] == typeof(Type))
						return Call(nameof(MakeFuncOfType), argument[1], consumer);
				}
				var implementation = binding?.Implementation ?? FindImplementation(service, consumer);
				return fresh ? Build(implementation, arguments) : Singleton(implementation);
			}
		}

		private object Call(string method, Type typeArgument, params object[] arguments)
		{
			return GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
				.MakeGenericMethod(typeArgument)
				.Invoke(this, BindingFlags.DoNotWrapExceptions, null, arguments, null);
		}

		private T[] All<T>(Type consumer)
		{
			return Implementations(typeof(T)).Select(x => (T)Produce(x, consumer, null, false)).ToArray();
		}

		private Lazy<T> MakeLazy<T>(Type consumer)
		{
			return new Lazy<T>(() => (T)Produce(typeof(T), consumer, null, false), LazyThreadSafetyMode.PublicationOnly);
		}

		private Func<T> MakeFunc<T>(Type consumer)
		{
			return () => (T)Produce(typeof(T), consumer, null, true);
		}

		private Func<object, T> MakeFuncWithArguments<T>(Type consumer)
		{
			return arguments => (T)Produce(typeof(T), consumer, arguments, true);
		}

		private Func<Type, T> MakeFuncOfType<T>(Type consumer)
		{
			return type => (T)Produce(type, consumer, null, true);
		}

		/// <summary>What the configurators of the service said, or null when it has none. They run once.</summary>
		private ServiceBinding GetBinding(Type service)
		{
			if (bindings.TryGetValue(service, out var binding))
				return binding;
			if (!configurators.TryGetValue(service, out var list))
				return null;
			if (!configuring.Add(service))
				throw Error(service, null, "its configurator needs it itself");
			try
			{
				binding = new ServiceBinding();
				Call(nameof(Configure), service, binding, list);
				bindings[service] = binding;
				return binding;
			}
			finally
			{
				configuring.Remove(service);
			}
		}

		private void Configure<T>(ServiceBinding binding, List<Type> list)
		{
			var builder = new ServiceConfigurationBuilder<T>(binding);
			foreach (var configurator in list)
				((IServiceConfigurator<T>)Construct(configurator, null)).Configure(context, builder);
		}

		private Type FindImplementation(Type service, Type consumer)
		{
			if (IsConcrete(service))
			{
				if (!IsBuildable(service))
					throw Error(service, consumer, "nothing can build it; a configurator must supply it");
				return service;
			}
			var found = Implementations(service);
			if (found.Length == 1)
				return found[0];
			throw Error(service, consumer, found.Length == 0
				? "no implementation among the scanned types"
				: "several implementations: " + string.Join(", ", found.Select(Describe)));
		}

		/// <summary>Concrete scanned types assignable to the service, and the closed forms of open generic classes that fit it.</summary>
		private Type[] Implementations(Type service)
		{
			if (implementations.TryGetValue(service, out var result))
				return result;
			var list = types.Where(x => IsConcrete(x) && service.IsAssignableFrom(x)).ToList();
			foreach (var definition in types.Where(x => x.IsClass && x.IsGenericTypeDefinition && !x.IsAbstract))
				list.AddRange(Close(definition, service));
			return implementations[service] = list.Distinct().ToArray();
		}

		private IEnumerable<Type> Close(Type definition, Type service)
		{
			var parameters = definition.GetGenericArguments();
			var supertypes = Supertypes(definition).ToArray();
			if (service.IsGenericType)
				return supertypes.Select(s => TryClose(definition, parameters, s, service)).Where(x => x != null);
			if (!supertypes.Contains(service))
				return Enumerable.Empty<Type>();
			// An invoker: close it for every scanned type that fits what its constructor asks for.
			var pattern = definition.GetConstructors().SelectMany(c => c.GetParameters())
				.Select(p => p.ParameterType).FirstOrDefault(t => t.IsGenericType && t.ContainsGenericParameters);
			if (pattern == null)
				return Enumerable.Empty<Type>();
			return types.Where(IsConcrete).SelectMany(Supertypes)
				.Select(s => TryClose(definition, parameters, pattern, s)).Where(x => x != null).Distinct().ToList();
		}

		/// <summary>The definition closed so that pattern (written in its parameters) becomes actual; null if it can't be, constraints included.</summary>
		private static Type TryClose(Type definition, Type[] parameters, Type pattern, Type actual)
		{
			var arguments = new Type[parameters.Length];
			if (!Unify(pattern, actual, parameters, arguments) || arguments.Contains(null))
				return null;
			try
			{
				return definition.MakeGenericType(arguments);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		private static bool Unify(Type pattern, Type actual, Type[] parameters, Type[] arguments)
		{
			if (pattern.IsGenericParameter)
			{
				var index = Array.IndexOf(parameters, pattern);
				if (index < 0 || actual.ContainsGenericParameters)
					return false;
				arguments[index] = arguments[index] ?? actual;
				return arguments[index] == actual;
			}
			if (!pattern.ContainsGenericParameters)
				return pattern == actual;
			if (pattern.IsArray)
				return actual.IsArray && pattern.GetArrayRank() == actual.GetArrayRank()
					&& Unify(pattern.GetElementType(), actual.GetElementType(), parameters, arguments);
			if (!pattern.IsGenericType || !actual.IsGenericType || pattern.GetGenericTypeDefinition() != actual.GetGenericTypeDefinition())
				return false;
			var patternArguments = pattern.GetGenericArguments();
			var actualArguments = actual.GetGenericArguments();
			for (var i = 0; i < patternArguments.Length; i++)
				if (!Unify(patternArguments[i], actualArguments[i], parameters, arguments))
					return false;
			return true;
		}

		private object Singleton(Type implementation)
		{
			if (singletons.TryGetValue(implementation, out var instance))
				return instance;
			instance = Construct(implementation, null);
			singletons[implementation] = instance;
			try
			{
				(instance as IInitializable)?.Initialize();
			}
			catch
			{
				singletons.Remove(implementation);
				throw;
			}
			return instance;
		}

		private object Build(Type implementation, object arguments)
		{
			var instance = Construct(implementation, arguments);
			(instance as IInitializable)?.Initialize();
			return instance;
		}

		/// <summary>
		/// Calls the public constructor with the most parameters. Arguments (from the call, then from
		/// the configurator's Dependencies) go to the parameter of the same name, else to the one
		/// parameter their type fits; the other parameters come from the container.
		/// </summary>
		private object Construct(Type type, object arguments)
		{
			if (building.Contains(type))
				throw Error(type, null, "it depends on itself; break the cycle with Lazy<T> or Func<T>");
			building.Add(type);
			try
			{
				var constructors = type.GetConstructors();
				if (constructors.Length == 0)
					throw Error(type, null, "it has no public constructor");
				var most = constructors.Max(c => c.GetParameters().Length);
				if (constructors.Count(c => c.GetParameters().Length == most) > 1)
					throw Error(type, null, "it has several public constructors with " + most + " parameters");
				var constructor = constructors.First(c => c.GetParameters().Length == most);
				var parameters = constructor.GetParameters();

				var supplied = Supplied(arguments);
				foreach (var dependency in Supplied(GetBinding(type)?.Dependencies))
					if (supplied.All(x => x.Name != dependency.Name))
						supplied.Add(dependency);

				var values = new object[parameters.Length];
				var done = new bool[parameters.Length];
				for (var i = 0; i < parameters.Length; i++)
				{
					var match = supplied.FirstOrDefault(x => !x.Used && x.Name == parameters[i].Name);
					if (match != null)
						Assign(type, parameters, values, done, i, match);
				}
				for (var i = 0; i < parameters.Length; i++)
				{
					if (done[i])
						continue;
					var fits = supplied.Where(x => !x.Used && parameters[i].ParameterType.IsAssignableFrom(x.Type)).ToArray();
					if (fits.Length == 1 && parameters.Where((p, j) => !done[j] && p.ParameterType.IsAssignableFrom(fits[0].Type)).Count() == 1)
						Assign(type, parameters, values, done, i, fits[0]);
				}
				var unused = supplied.Where(x => !x.Used).Select(x => x.Name).ToArray();
				if (unused.Length > 0)
					throw Error(type, null, "no constructor parameter takes the argument(s) " + string.Join(", ", unused));

				for (var i = 0; i < parameters.Length; i++)
					if (!done[i])
						values[i] = parameters[i].HasDefaultValue && !IsBuildable(parameters[i].ParameterType)
							? parameters[i].DefaultValue
							: Produce(parameters[i].ParameterType, type, null, false);
				return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, values, null);
			}
			finally
			{
				building.RemoveAt(building.Count - 1);
			}
		}

		private void Assign(Type type, ParameterInfo[] parameters, object[] values, bool[] done, int i, Argument argument)
		{
			var parameterType = parameters[i].ParameterType;
			if (argument.Value == null
				? parameterType.IsValueType && Nullable.GetUnderlyingType(parameterType) == null
				: !parameterType.IsInstanceOfType(argument.Value))
				throw Error(type, null, "argument " + argument.Name + " does not fit parameter " + parameters[i].Name + " of type " + Describe(parameterType));
			values[i] = argument.Value;
			done[i] = true;
			argument.Used = true;
		}

		private static List<Argument> Supplied(object arguments)
		{
			if (arguments == null)
				return new List<Argument>();
			return arguments.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Select(p => new Argument(p.Name, p.GetValue(arguments), p.PropertyType)).ToList();
		}

		private class Argument
		{
			public readonly string Name;
			public readonly object Value;
			public readonly Type Type;
			public bool Used;

			public Argument(string name, object value, Type declared)
			{
				Name = name;
				Value = value;
				Type = value?.GetType() ?? declared;
			}
		}

		private static IEnumerable<Type> Supertypes(Type type)
		{
			for (var t = type; t != null; t = t.BaseType)
				yield return t;
			foreach (var face in type.GetInterfaces())
				yield return face;
		}

		private static bool IsConcrete(Type type)
		{
			return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters;
		}

		/// <summary>False for what only a configurator or an argument can supply: values, strings, arrays, delegates.</summary>
		private static bool IsBuildable(Type type)
		{
			return !type.IsValueType && type != typeof(string) && !type.IsArray && !typeof(Delegate).IsAssignableFrom(type);
		}

		private Exception Error(Type service, Type consumer, string reason)
		{
			var chain = building.Select(Describe).ToList();
			return new InvalidOperationException("Cannot build " + Describe(service)
				+ (consumer != null ? " for " + Describe(consumer) : "") + ": " + reason
				+ (chain.Count > 0 ? " (while building " + string.Join(" -> ", chain) + ")" : ""));
		}

		private static string Describe(Type type)
		{
			var tick = type.Name.IndexOf('`');
			if (!type.IsGenericType || tick < 0)
				return type.Name;
			return type.Name.Substring(0, tick) + "<" + string.Join(", ", type.GetGenericArguments().Select(Describe)) + ">";
		}
	}
}
