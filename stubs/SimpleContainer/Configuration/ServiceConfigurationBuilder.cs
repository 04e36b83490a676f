// Stand-in for the DI container used by the app: what a configurator may say about service T.
using System;

namespace SimpleContainer.Configuration
{
	public class ServiceConfigurationBuilder<T>
	{
		internal readonly ServiceBinding binding;

		internal ServiceConfigurationBuilder(ServiceBinding binding)
		{
			this.binding = binding;
		}

		/// <summary>
		/// T is this instance. bindAsInterfaces is accepted; the binding answers for T only.
		/// </summary>
		public void Bind(T instance, bool bindAsInterfaces = false)
		{
			binding.HasInstance = true;
			binding.Instance = instance;
		}

		/// <summary>
		/// T is made by the factory for every consumer: it gets the container and the type that asks
		/// for T (null for a root Get). bindAsInterfaces is accepted; the binding answers for T only.
		/// </summary>
		public void Bind(Func<IContainer, Type, T> factory, bool bindAsInterfaces = false)
		{
			binding.Factory = (c, t) => factory(c, t);
		}

		/// <summary>T is the container's instance of TImpl. bindAsInterfaces is accepted; the binding answers for T only.</summary>
		public void Bind<TImpl>(bool bindAsInterfaces) where TImpl : T
		{
			binding.Implementation = typeof(TImpl);
		}

		/// <summary>
		/// Constructor arguments for T: the object's properties, matched to parameters by name, else
		/// by the one parameter their type fits.
		/// </summary>
		public void Dependencies(object dependencies)
		{
			binding.Dependencies = dependencies;
		}
	}

	internal class ServiceBinding
	{
		public bool HasInstance;
		public object Instance;
		public Func<IContainer, Type, object> Factory;
		public Type Implementation;
		public object Dependencies;
	}
}
