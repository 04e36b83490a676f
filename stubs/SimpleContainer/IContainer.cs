// Stand-in for the DI container used by the app: the container as its callers see it.
using System;
using System.Collections.Generic;

namespace SimpleContainer
{
	public interface IContainer
	{
		/// <summary>The one instance of T in this container (built on first use).</summary>
		T Get<T>();

		/// <summary>A new instance of the type, its dependencies taken from the container.</summary>
		object Create(Type type);

		/// <summary>A new instance of T; the properties of the arguments object supply constructor arguments. Contracts are accepted and not used.</summary>
		T Create<T>(IEnumerable<string> contracts, object arguments);

		/// <summary>The scanned concrete, closed types assignable to the type (or derived from it when it is an open generic), the type itself included when concrete.</summary>
		IEnumerable<Type> GetImplementationsOf(Type type);

		IEnumerable<Type> AllTypes { get; }

		/// <summary>Fills the [Inject] fields and properties of the object, through its whole type hierarchy. Contracts are accepted and not used.</summary>
		void BuildUp(object target, IEnumerable<string> contracts);
	}
}
