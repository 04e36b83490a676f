/*
 * Sets up a date picker with an optional initial date and one of two callback kinds, then shows it
 * through IDatePicker. Show and ShowAsync adapt whichever callback is stored to the shape each
 * IDatePicker call takes. PickDateAsync turns the chosen date into a task result instead.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.Dialogs
{
    public class DatePickerBuilder
    {
        private readonly IDatePicker datePicker;
        private DateTime? initialDate;
        private Func<DateTime, IActionResult> callback;
        private Action<DateTime> simpleCallback;

        public DatePickerBuilder(IDatePicker datePicker)
        {
            this.datePicker = datePicker;
        }

        public DatePickerBuilder SetInitialDate(DateTime? date)
        {
            this.initialDate = date;
            return this;
        }

        public DatePickerBuilder SetAction(Func<DateTime, IActionResult> action)
        {
            // The two SetAction overloads clear each other's field, so only the last call counts.
            simpleCallback = null;
            this.callback = action;
            return this;
        }

        public DatePickerBuilder SetAction(Action<DateTime> action)
        {
            callback = null;
            simpleCallback = action;
            return this;
        }

        public void Show()
        {
            EnsureActionSet();
            if (simpleCallback != null)
            {
                datePicker.Show(initialDate, this.simpleCallback);
                return;
            }
            // The typed callback's IActionResult is discarded, because the synchronous Show takes
            // a plain date action.
            datePicker.Show(initialDate, date =>
            {
                this.callback(date);
            });
        }

        public Task<IActionResult> ShowAsync()
        {
            EnsureActionSet();
            if (callback != null)
                return datePicker.ShowAsync(initialDate, this.callback);
            // The simple callback is wrapped so that it returns a NoActionResult for the async
            // API.
            return datePicker.ShowAsync(initialDate, date =>
            {
                this.simpleCallback(date);
                return new NoActionResult();
            });
        }

        /// <summary>
        /// Skips EnsureActionSet and ignores any stored callback. The task completes only when the
        /// picker invokes its callback, and stays pending if it never does.
        /// </summary>
        public Task<DateTime> PickDateAsync()
        {
            var tcs = new TaskCompletionSource<DateTime>();
            datePicker.Show(initialDate, date =>
            {
                tcs.SetResult(date);
            });
            return tcs.Task;
        }

        private void EnsureActionSet()
        {
            // Throws OperationCanceledException when neither SetAction overload ran, or the last
            // one received null.
            if (callback == null && simpleCallback == null)
                throw new OperationCanceledException("You should set action before showing");
        }
    }
}
