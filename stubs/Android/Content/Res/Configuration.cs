// Stand-in for Android.Content.Res.Configuration (Mono.Android): the device configuration (orientation, font scale).
namespace Android.Content.Res
{
	public sealed class Configuration : Java.Lang.Object
	{
		public Configuration()
		{
			Orientation = Orientation.Portrait;
			FontScale = 1;
		}

		public Configuration(Configuration o)
		{
			Orientation = o.Orientation;
			FontScale = o.FontScale;
		}

		public Orientation Orientation { get; set; }

		public float FontScale { get; set; }
	}
}
