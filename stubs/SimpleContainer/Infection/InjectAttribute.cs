// Stand-in for the DI container used by the app: marks fields and properties that BuildUp fills.
using System;

namespace SimpleContainer.Infection
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class InjectAttribute : Attribute
	{
	}
}
