/*
 * Date picker opened at an optional date; ShowAsync turns the picked date into an IActionResult
 * via callback, while Show only passes the date on.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI
{
    /// <summary>
    /// The platform's date picker dialog.
    /// </summary>
    public interface IDatePicker
    {
        Task<IActionResult> ShowAsync(DateTime? date, Func<DateTime, IActionResult> callback);

        void Show(DateTime? date, Action<DateTime> callback);
    }
}
