/*
 * Maps Android's configuration orientation to the cross-platform ScreenOrientation. Portrait and
 * landscape map directly; every other value, including undefined and square, becomes Unknown.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using Orientation = Android.Content.Res.Orientation;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
	public static class OrientationHelpers
	{
		public static ScreenOrientation ToCrossplatform(this Orientation orientation)
		{
			return orientation switch
			{
				Orientation.Portrait => ScreenOrientation.Portrait,
				Orientation.Landscape => ScreenOrientation.Landscape,
				_ => ScreenOrientation.Unknown
			};
		}
	}
}
