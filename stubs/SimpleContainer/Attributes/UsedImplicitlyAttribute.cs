// Stand-in for the DI container used by the app: marks members that only reflection uses (marker only).
using System;

namespace SimpleContainer.Attributes
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class UsedImplicitlyAttribute : Attribute
	{
	}
}
