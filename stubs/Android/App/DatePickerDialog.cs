// Stand-in for Android.App.DatePickerDialog (Mono.Android): a dialog with a date picker and OK/cancel; OK tells the listener the picked date.
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Android.App
{
	public class DatePickerDialog : AlertDialog
	{
		/// <summary>Opens on the date given (month zero-based, as on Android); OK reports the picker's date to the listener.</summary>
		public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
		{
			DatePicker = new DatePicker(context, year, month, dayOfMonth);
			SetView(DatePicker);
			SetButton((int)DialogButtonType.Positive, "OK", (sender, e) => listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));
			SetButton((int)DialogButtonType.Negative, "Отмена", null);
		}

		public DatePicker DatePicker { get; }

		public interface IOnDateSetListener : IJavaObject
		{
			void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
		}
	}
}
