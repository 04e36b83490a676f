// Stand-in for Android.Util.TypedValue and ComplexUnitType (Mono.Android): dimension units and their conversion to pixels.
namespace Android.Util
{
	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2,
		Pt = 3,
		In = 4,
		Mm = 5,
	}

	public class TypedValue : Java.Lang.Object
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit)
			{
				case ComplexUnitType.Px:
					return value;
				case ComplexUnitType.Dip:
					return value * metrics.Density;
				case ComplexUnitType.Sp:
					return value * metrics.ScaledDensity;
				case ComplexUnitType.Pt:
					return value * metrics.Xdpi * (1.0f / 72);
				case ComplexUnitType.In:
					return value * metrics.Xdpi;
				case ComplexUnitType.Mm:
					return value * metrics.Xdpi * (1.0f / 25.4f);
			}
			return 0;
		}

		// A dimension in whole pixels, as Android rounds it: to the nearest, but at least one pixel when it is not zero.
		internal static int PixelSize(float value)
		{
			int res = (int)(value >= 0 ? value + 0.5f : value - 0.5f);
			if (res != 0 || value == 0)
				return res;
			return value > 0 ? 1 : -1;
		}
	}
}
