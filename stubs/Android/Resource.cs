// Stand-in for Android.Resource (Mono.Android): the framework resource ids the app names.
namespace Android
{
	public sealed class Resource
	{
		public sealed class Attribute
		{
			public const int SelectableItemBackground = 16843534;
		}

		public sealed class Id
		{
			public const int Home = 16908332;
		}
	}
}
