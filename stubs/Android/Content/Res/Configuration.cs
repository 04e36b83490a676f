// Stand-in for Android.Content.Res.Configuration (Mono.Android): the device configuration (its orientation).
namespace Android.Content.Res
{
	public sealed class Configuration : Java.Lang.Object
	{
		public Orientation Orientation { get; } = Orientation.Portrait;
	}
}
