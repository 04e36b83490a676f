/*
 * Shows a date picker dialog fragment and turns the chosen date into a task of IActionResult.
 * ShowAsync posts ShowAsyncOnUi to the UI thread, which hosts a DatePickerFragment in the current
 * activity's support fragment manager. When a date is set, the callback's result completes the
 * task. Show wraps a plain action, returns NoActionResult from it and discards the task.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Java.Util;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

using SupportFragmentActivity = Android.Support.V4.App.FragmentActivity;
using SupportAppCompatDialogFragment = Android.Support.V7.App.AppCompatDialogFragment;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class DatePicker : IDatePicker
    {
        private readonly IUiThread uiThread;

        public DatePicker(IUiThread uiThread)
        {
            this.uiThread = uiThread;
        }

        public Task<IActionResult> ShowAsync(DateTime? date, Func<DateTime, IActionResult> callback)
        {
            var completionSource = new TaskCompletionSource<IActionResult>();

            uiThread.Invoke(() =>
            {
                ShowAsyncOnUi(date, callback, completionSource);
            });

            return completionSource.Task;
        }

        private void ShowAsyncOnUi(DateTime? date, Func<DateTime, IActionResult> callback, TaskCompletionSource<IActionResult> completionSource)
        {
            // Only a set date completes the task; nothing in this class sets a result if the
            // dialog is closed without choosing one.
            var fragment = new DatePickerFragment(date, newDate => completionSource.TrySetResult(callback(newDate)));
            // The activity from ActivityKeeper must be a support FragmentActivity, or this cast
            // throws.
            fragment.Show(((SupportFragmentActivity)ActivityKeeper.Instance.Activity).SupportFragmentManager, "datePicker");
        }

        public void Show(DateTime? date, Action<DateTime> callback)
        {
            Task.Run(() =>
                ShowAsync(date, pickedTime =>
                                {
                                    callback(pickedTime);
                                    return new NoActionResult();
                                }));
        }

        private class DatePickerFragment : SupportAppCompatDialogFragment, DatePickerDialog.IOnDateSetListener
        {
            private readonly Action<DateTime> onResult;
            private readonly DateTime oldDate;

            public DatePickerFragment(DateTime? currentDate, Action<DateTime> onResult)
            {
                this.onResult = onResult;
                if (currentDate == null)
                {
                    // Without a date the picker starts on today's date from a RU-locale calendar;
                    // Calendar months are zero-based, so month 0 becomes January (1).
                    var currentCalendar = Calendar.GetInstance(new Locale("RU"));
                    oldDate = new DateTime(currentCalendar.Get(CalendarField.Year),
                        currentCalendar.Get(CalendarField.Month) + 1, currentCalendar.Get(CalendarField.DayOfMonth));
                }
                else
                {
                    oldDate = currentDate.Value;
                }
            }

            public override Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState)
            {
                // The picker opens on the old date; its month is zero-based.
                return new DatePickerDialog(Activity, this, oldDate.Year, oldDate.Month - 1, oldDate.Day);
            }

            public void OnDateSet(global::Android.Widget.DatePicker view, int year, int monthOfYear, int dayOfMonth)
            {
                // Turns the zero-based month back into a DateTime month: monthOfYear 11 becomes
                // December (12).
                onResult(new DateTime(year, monthOfYear + 1, dayOfMonth));
            }
        }
    }
}
