// Stand-in for Android.Support.V4.Content.ContextCompat (Xamarin.Android.Support.Compat): resource and permission helpers over a context.
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace Android.Support.V4.Content
{
	public class ContextCompat : Java.Lang.Object
	{
		public static int GetColor(Context context, int id)
		{
			return context.Resources.GetColorArgb(id);
		}

		public static ColorStateList GetColorStateList(Context context, int id)
		{
			return context.Resources.GetColorStateList(id);
		}

		public static Drawable GetDrawable(Context context, int id)
		{
			// Loads the drawable with no theme, while the library uses the context's theme on
			// newer platforms.
			return context.Resources.GetDrawable(id);
		}

		public static Permission CheckSelfPermission(Context context, string permission)
		{
			return context.CheckSelfPermission(permission);
		}
	}
}
