// Stand-in for Android.Runtime.GeneratedEnumAttribute (Mono.Android): marks a parameter or return value whose int was turned into an enum.
using System;

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}
}
