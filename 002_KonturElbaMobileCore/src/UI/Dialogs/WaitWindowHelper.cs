/*
 * Runs an action behind an uncancelable wait window, with fixed captions for saving and loading or
 * a caller-given caption through Wait. Every method builds a new window from IDialogs and awaits
 * its ShowAsync.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.Dialogs
{
    public class WaitWindowHelper
    {
        private readonly IDialogs dialogs;

        public WaitWindowHelper(IDialogs dialogs)
        {
            this.dialogs = dialogs;
        }

        public async Task Save(Func<Task> action)
        {
            await Wait(action, "Сохраняем данные");
        }

        public async Task<IActionResult> Save(Func<Task<IActionResult>> action)
        {
            return await Wait(action, "Сохраняем данные");
        }

        public async Task Load(Func<Task> action)
        {
            await Wait(action, "Загружаем данные");
        }

        public async Task<IActionResult> Load(Func<Task<IActionResult>> action)
        {
            return await Wait(action, "Загружаем данные");
        }

        public async Task<IActionResult> Wait(Func<Task<IActionResult>> action, String message)
        {
            return await dialogs.NewWaitWindow()
                .SetWaitText(message)
                .SetUncancelable(true)
                .SetAction(action)
                .ShowAsync();
        }

        /// <summary>
        /// The value comes from the closure, not from the window. The lambda with no return value
        /// goes to the Func&lt;Task&gt; overload, so the window itself sees only a NoActionResult.
        /// </summary>
        public async Task<T> Wait<T>(Func<Task<T>> action, String title)
        {
            var result = default(T);
            await dialogs.NewWaitWindow()
                .SetWaitText(title)
                .SetUncancelable(true)
                .SetAction(async () => { result = await action.Invoke(); })
                .ShowAsync();

            return result;
        }

        /// <summary>
        /// Private, so callers with a plain Func&lt;Task&gt; use Save or Load.
        /// </summary>
        private async Task Wait(Func<Task> action, String title)
        {
            await dialogs.NewWaitWindow()
                .SetWaitText(title)
                .SetUncancelable(true)
                .SetAction(action)
                .ShowAsync();
        }
    }
}
