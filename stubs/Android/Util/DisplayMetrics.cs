// Stand-in for Android.Util.DisplayMetrics (Mono.Android): the size and density of the (virtual) screen.
namespace Android.Util
{
	public class DisplayMetrics : Java.Lang.Object
	{
		public const int DensityDefault = 160;

		public DisplayMetrics()
		{
			SetToDefaults();
		}

		public float Density { get; set; }

		public DisplayMetricsDensity DensityDpi { get; set; }

		public float ScaledDensity { get; set; }

		public int WidthPixels { get; set; }

		public int HeightPixels { get; set; }

		public float Xdpi { get; set; }

		public float Ydpi { get; set; }

		// A phone screen of 1080 x 1920 pixels at 480 dpi (360 x 640 dp).
		public void SetToDefaults()
		{
			WidthPixels = 1080;
			HeightPixels = 1920;
			DensityDpi = DisplayMetricsDensity.Xxhigh;
			Density = (int)DensityDpi / (float)DensityDefault;
			ScaledDensity = Density;
			Xdpi = (int)DensityDpi;
			Ydpi = (int)DensityDpi;
		}
	}

	public enum DisplayMetricsDensity
	{
		Xxhigh = 480,
	}
}
