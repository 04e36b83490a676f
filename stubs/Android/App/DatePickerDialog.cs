// Stand-in for Android.App.DatePickerDialog (Mono.Android): the date picker dialog's listener interface.
using Android.Runtime;

namespace Android.App
{
	public class DatePickerDialog : AlertDialog
	{
		DatePickerDialog() : base(Application.Context)
		{
		}

		public interface IOnDateSetListener : IJavaObject
		{
		}
	}
}
