// Stand-in for Android.Support.V4.Graphics.Drawable.DrawableCompat (Xamarin.Android.Support.Compat): tinting helpers that act on the drawable itself.
using Android.Content.Res;

namespace Android.Support.V4.Graphics.Drawable
{
	public static class DrawableCompat
	{
		public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable)
		{
			return drawable;
		}

		public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, ColorStateList tint)
		{
			drawable.SetTintList(tint);
		}
	}
}
