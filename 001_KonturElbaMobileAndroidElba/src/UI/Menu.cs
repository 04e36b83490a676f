/*
 * Shows a list menu as an Android AlertDialog and reports the chosen item's action result through
 * a task. ShowAsync passes a TaskCompletionSource to the UI thread, where the dialog is built with
 * an optional title and one row per item, plus a cancel row when requested. A tap runs the item's
 * async or sync handler and completes the task with its result. If the handler throws, the
 * exception goes to the lazily created ExceptionsHandler and the task completes with
 * NoActionResult.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class Menu : IMenu
    {
        private readonly IUiThread uiThread;
        /// <summary>
        /// Lazy defers calling the factory until the first handler failure, and calls it at most
        /// once.
        /// </summary>
        private readonly Lazy<ExceptionsHandler> exceptionsHandler;

        public Menu(Func<ExceptionsHandler> exceptionsHandlerFactory, IUiThread uiThread)
        {
            this.uiThread = uiThread;

            exceptionsHandler = new Lazy<ExceptionsHandler>(exceptionsHandlerFactory);
        }

        /// <summary>
        /// The returned task completes only after a row is tapped and its handler has finished, not
        /// when the dialog appears.
        /// </summary>
        public Task<IActionResult> ShowAsync(string title, MenuItem[] items, bool canCancel)
        {
            var completionSource = new TaskCompletionSource<IActionResult>();

            uiThread.Invoke(() => ShowAsyncOnUi(title, items, canCancel, completionSource));

            return completionSource.Task;
        }

        public void Show(string title, MenuItem[] items, bool canCancel)
        {
            // The menu runs on a pool task and its result is dropped, so the caller cannot observe
            // which action was chosen.
            Task.Run(async () => await ShowAsync(title, items, canCancel));
        }

        private void ShowAsyncOnUi(string title, MenuItem[] items, bool canCancel,
            TaskCompletionSource<IActionResult> completionSource)
        {
            var dialogBuilder = NewBuilder();

            SetTitle(dialogBuilder, title);
            SetButtons(dialogBuilder, items, canCancel, completionSource);

            dialogBuilder.Show();
        }

        private void SetButtons(AlertDialog.Builder dialogBuilder, MenuItem[] items, bool canCancel,
            TaskCompletionSource<IActionResult> completionSource)
        {
            // The cancel row is appended after the caller's items, so their indexes stay the same;
            // with two items and canCancel true, the cancel row gets index 2.
            items = items.Concat(canCancel ? CreateCancelButtonAsArray() : new MenuItem[0]).ToArray();

            var buttons = items.Select(x => x.Name).ToArray();

            var selectedButtonIndex = GetSelectedIndex(items);

            // With a preselected item the dialog shows radio-style choices, which Android does not
            // dismiss on tap, hence the explicit Dismiss; a plain item list closes by itself.
            if (selectedButtonIndex != -1)
            {
                dialogBuilder.SetSingleChoiceItems(buttons, selectedButtonIndex, async (sender, args) =>
                {
                    (sender as IDialogInterface)?.Dismiss();
                    // args.Which indexes the combined array, so it can point at the cancel row.
                    await InvokeButtonForAlert(items[args.Which], completionSource);
                });
            }
            else
            {
                dialogBuilder.SetItems(buttons, async (sender, args) =>
                {
                    await InvokeButtonForAlert(items[args.Which], completionSource);
                });
            }
        }

        private MenuItem[] CreateCancelButtonAsArray()
        {
            return new[]
            {
                new MenuItem("Отмена", () => new NoActionResult(), false)
            };
        }

        private void SetTitle(AlertDialog.Builder dialogBuilder, string title)
        {
            if (title != null)
                dialogBuilder.SetTitle(title);
        }

        private async Task InvokeButtonForAlert(MenuItem button,
            TaskCompletionSource<IActionResult> completionSource)
        {
            try
            {
                IActionResult result;

                if (button.ClickAsync != null)
                    result = await button.ClickAsync();
                else
                    result = button.Click();

                completionSource.SetResult(result);
            }
            catch (Exception e)
            {
                // A failing handler completes the task with NoActionResult unless it is already
                // completed.
                exceptionsHandler.Value.Handle(e);
                completionSource.TrySetResult(new NoActionResult());
            }
        }

        /// <summary>
        /// Returns the first selected item's index, so only one row is checked even if several are
        /// marked; -1 means none is selected.
        /// </summary>
        private int GetSelectedIndex(MenuItem[] items)
        {
            for (var i = 0; i < items.Length; i++)
            {
                if (items[i].Selected)
                    return i;
            }

            return -1;
        }

        private AlertDialog.Builder NewBuilder()
        {
            return new AlertDialog.Builder(ContextKeeper.Instance.SafetyGet(ContextGet.ShowDialog));
        }
    }
}
