// Stand-in for Android.Views.InputMethods (Mono.Android): the soft keyboard's state (shown or hidden, for which view) and the IME actions.
using System;
using Android.Content;
using Android.OS;

namespace Android.Views.InputMethods
{
	public enum ImeAction
	{
		Unspecified = 0,
		None = 1,
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
		Done = 6,
		Previous = 7,
	}

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
		NotAlways = 2,
	}

	[Flags]
	public enum ShowFlags
	{
		Implicit = 1,
	}

	public sealed class InputMethodManager : Java.Lang.Object
	{
		internal InputMethodManager(Context context)
		{
		}

		// Whether the soft keyboard is up.
		public bool IsSoftInputShown { get; private set; }

		public bool ShowSoftInput(View view, ShowFlags flags)
		{
			IsSoftInputShown = true;
			return true;
		}

		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
		{
			if (!IsSoftInputShown)
				return false;
			IsSoftInputShown = false;
			return true;
		}

		public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
		{
			IsSoftInputShown = !IsSoftInputShown;
		}
	}
}
