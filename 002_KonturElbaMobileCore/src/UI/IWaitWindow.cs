/*
 * Declares the platform's wait dialog in two forms: an awaitable one whose callback yields an
 * action result, and a void one whose callback returns a plain task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI
{
    /// <summary>
    /// The platform's wait dialog, shown while the callback runs.
    /// </summary>
    public interface IWaitWindow
    {
        /// <summary>
        /// The callback is handed a CancellationToken, through which it can observe a cancel while
        /// it runs.
        /// </summary>
        Task<IActionResult> ShowAsync(Func<CancellationToken, Task<IActionResult>> callback, string waitText, string cancelText = "Отменить", bool uncancelable = false);

        void Show(Func<CancellationToken, Task> callback, string waitText, string cancelText = "Отменить", bool uncancelable = false);
    }
}
