// Stand-in for the DI container used by the app: the code annotations it ships (markers only).
using System;

namespace SimpleContainer.Annotations
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class CanBeNullAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class NotNullAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class ItemNotNullAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class UsedImplicitlyAttribute : Attribute
	{
	}
}
