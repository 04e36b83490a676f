/*
 * Converts density-independent pixels to physical pixels with the context's display metrics and
 * truncates the result: 15 dp at density 1.5 gives 22.5, returned as 22.
 */
using Android.Content;
using Android.Util;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
	public static class IntegerHelpers
	{
		public static int DpIntoPixels(this int dp, Context context)
		{
			return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, context.Resources.DisplayMetrics);
		}
	}
}
