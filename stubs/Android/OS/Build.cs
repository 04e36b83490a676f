// Stand-in for Android.OS.Build and BuildVersionCodes (Mono.Android): the device and Android version (a generic Android 9 phone).
namespace Android.OS
{
	public static class Build
	{
		public static string Manufacturer
		{
			get { return "Generic"; }
		}

		public static string Model
		{
			get { return "Android Device"; }
		}

		public static class VERSION
		{
			public static BuildVersionCodes SdkInt
			{
				get { return BuildVersionCodes.P; }
			}

			public static string Sdk
			{
				get { return ((int)SdkInt).ToString(); }
			}

			public static string Release
			{
				get { return "9"; }
			}

			public static string Codename
			{
				get { return "REL"; }
			}
		}
	}

	public enum BuildVersionCodes
	{
		Lollipop = 21,
		M = 23,
		N = 24,
		O = 26,
		P = 28,
	}
}
