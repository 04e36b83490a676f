// Stand-in for Android.Support.V7.App.AppCompatDialogFragment and AppCompatDialog (Xamarin.Android.Support.v7.AppCompat): a dialog fragment whose dialog is an AppCompatDialog.
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Support.V7.App
{
	public class AppCompatDialogFragment : Android.Support.V4.App.DialogFragment
	{
		public AppCompatDialogFragment()
		{
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			return new AppCompatDialog(Activity, Theme);
		}
	}

	public class AppCompatDialog : Dialog
	{
		public AppCompatDialog(Context context) : base(context)
		{
		}

		public AppCompatDialog(Context context, int theme) : base(context, theme)
		{
		}
	}
}
