// Stand-in for Android.Content.ActivityNotFoundException (Mono.Android): no activity handles an intent.
namespace Android.Content
{
	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException()
		{
		}

		public ActivityNotFoundException(string name) : base(name)
		{
		}
	}
}
