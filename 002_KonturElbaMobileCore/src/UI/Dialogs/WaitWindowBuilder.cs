/*
 * Collects a wait window's action, captions and cancel flag through chained calls and hands them
 * to IWaitWindow on Show or ShowAsync. Every SetAction overload turns its action into one callback
 * that takes a CancellationToken and yields an IActionResult. Each such call replaces the previous
 * action. Actions that return nothing yield a NoActionResult.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.Dialogs
{
    public class WaitWindowBuilder
    {
        private readonly IWaitWindow waitWindow;

        /// <summary>
        /// Only the overload that takes a CancellationToken receives the token; the other overloads
        /// ignore it.
        /// </summary>
        private Func<CancellationToken, Task<IActionResult>> actionCallback;
        /// <summary>
        /// False by default, so the window is cancelable unless SetUncancelable(true) is called.
        /// </summary>
        private bool uncancelable;

        private string waitText = "Загрузка...";
        private string cancelText = "Отмена";

        public WaitWindowBuilder(IWaitWindow waitWindow)
        {
            this.waitWindow = waitWindow;
        }

        public WaitWindowBuilder SetWaitText(string text)
        {
            waitText = text;

            return this;
        }

        public WaitWindowBuilder SetCancelText(string text)
        {
            cancelText = text;

            return this;
        }

        public WaitWindowBuilder SetUncancelable(bool uncancelableState)
        {
            uncancelable = uncancelableState;

            return this;
        }

        public WaitWindowBuilder SetAction(Func<Task> action)
        {
            actionCallback = async token =>
            {
                await action();
                return new NoActionResult();
            };

            return this;
        }

        public WaitWindowBuilder SetAction(Action action)
        {
            // The action runs synchronously inside the callback, so an exception it throws comes
            // out of the callback call itself rather than as a faulted task.
            actionCallback = token =>
            {
                action();
                return Task.FromResult((IActionResult) new NoActionResult());
            };

            return this;
        }

        public WaitWindowBuilder SetAction(Func<IActionResult> action)
        {
            // Like the Action overload, this runs synchronously when the callback is invoked.
            actionCallback = token => Task.FromResult(action());

            return this;
        }

        public WaitWindowBuilder SetAction(Func<Task<IActionResult>> action)
        {
            actionCallback = token => action();

            return this;
        }

        /// <summary>
        /// The same for an action whose result type is named: SetAction&lt;IActionResult&gt;(...).
        /// </summary>
        public WaitWindowBuilder SetAction<TResult>(Func<Task<TResult>> action) where TResult : IActionResult
        {
            // The await turns Task<TResult> into Task<IActionResult>, which a plain conversion
            // cannot do because Task is not covariant.
            actionCallback = async token => await action();

            return this;
        }

        public WaitWindowBuilder SetAction(Func<CancellationToken, Task<IActionResult>> action)
        {
            actionCallback = action;

            return this;
        }

        public void Show()
        {
            EnsureActionSet();

            waitWindow.Show(actionCallback, waitText, cancelText, uncancelable);
        }

        public Task<IActionResult> ShowAsync()
        {
            EnsureActionSet();

            return waitWindow.ShowAsync(actionCallback, waitText, cancelText, uncancelable);
        }

        /// <summary>
        /// Throws OperationCanceledException when SetAction was never called.
        /// </summary>
        private void EnsureActionSet()
        {
            if (actionCallback == null)
                throw new OperationCanceledException("You should set action before showing");
        }
    }
}
