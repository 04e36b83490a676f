/*
 * Shows a modal wait dialog while an asynchronous callback runs and returns the callback's result
 * as a task. ShowAsync moves the work to the UI thread, where the dialog is built and shown. Only
 * after the dialog's Show event fires does the callback start, with a token that cancelling the
 * dialog trips. When the callback ends, dismissal is requested on the UI thread and the task
 * completes with the callback's result, or with a NoActionResult after a failure has gone to the
 * exceptions handler.
 */
#nullable enable
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class WaitWindow : IWaitWindow
    {
        /// <summary>
        /// Lazy, so the handler is created only the first time a callback fails.
        /// </summary>
        private readonly Lazy<ExceptionsHandler> exceptionsHandler;
        private readonly IUiThread uiThread;
        private readonly AlertDialogHelper alertDialogHelper;

        public WaitWindow(
            Func<ExceptionsHandler> exceptionsHandlerFactory,
            IUiThread uiThread,
            AlertDialogHelper alertDialogHelper)
        {
            exceptionsHandler = new Lazy<ExceptionsHandler>(exceptionsHandlerFactory);
            this.uiThread = uiThread;
            this.alertDialogHelper = alertDialogHelper;
        }

        /// <summary>
        /// Returns at once; the task completes only after the dialog has shown, the callback has
        /// finished and dismissal has been requested.
        /// </summary>
        public Task<IActionResult> ShowAsync(Func<CancellationToken, Task<IActionResult>> callback, string waitText, string cancelText = "Отменить", bool uncancelable = false)
        {
            var tokenSource = new CancellationTokenSource();

            var completionSource = new TaskCompletionSource<IActionResult>();
            
            uiThread.Invoke(() => ShowAsyncOnUiThread(callback, waitText, completionSource, tokenSource, uncancelable));

            return completionSource.Task;
        }

        public void Show(Func<CancellationToken, Task> callback, string waitText, string cancelText = "Отменить", bool uncancelable = false)
        {
            // Fire-and-forget variant: it wraps the callback to yield NoActionResult and starts
            // ShowAsync on the thread pool, so the caller gets no task and failures reach only the
            // exceptions handler.
            Task.Run(async () => await ShowAsync(async token => { await callback(token); return new NoActionResult(); }, waitText, cancelText, uncancelable));
        }

        private void ShowAsyncOnUiThread(
            Func<CancellationToken, Task<IActionResult>> callback,
            string waitText,
            TaskCompletionSource<IActionResult> completionSource,
            CancellationTokenSource cancellationTokenSource,
            bool uncancelable)
        {
            // The first continuation starts the callback once the dialog is visible and blocks on
            // its Result, so a failure inside the callback faults that continuation and reaches
            // the second one.
            ShowDialog(waitText, cancellationTokenSource, uncancelable, out AlertDialog dialog)
                .ContinueWith(task => callback(cancellationTokenSource.Token).Result)
                .ContinueWith(task =>
                {
                    // This continuation may run off the UI thread, so the dismissal is marshalled
                    // back.
                    uiThread.Invoke(() => dialog.Dismiss());

                    // A failed callback still completes the returned task, with NoActionResult, so
                    // an awaiting caller never sees the exception; only the exceptions handler
                    // does.
                    if (task.IsFaulted)
                    {
                        if (task.Exception != null)
                            exceptionsHandler.Value.Handle(task.Exception);

                        completionSource.SetResult(new NoActionResult());
                    }
                    else if (task.IsCompleted)
                        completionSource.SetResult(task.Result);
                    else
                        completionSource.SetCanceled();
                });
        }

        private Task ShowDialog(string waitText, CancellationTokenSource cancellationTokenSource,
            bool uncancelable, out AlertDialog dialog)
        {
            // Completed by the dialog's Show event, so the callback waits until the dialog is
            // actually on screen.
            var showCompletionSource = new TaskCompletionSource<bool>();

            AlertDialog.Builder builder = CreateBuilder()
                .SetOnCancelListener(new CancelListener(() =>
                {
                    // Cancelling the dialog closes it and trips the token passed to the callback;
                    // the callback decides whether to stop.
                    if (!cancellationTokenSource.IsCancellationRequested)
                        cancellationTokenSource.Cancel();
                }))
                .SetView(InflateView(waitText));

            dialog = builder.Create();
            dialog.ShowEvent += (_, __) => showCompletionSource.SetResult(true);

            // An uncancelable dialog ignores back presses and outside touches, so its token is
            // never tripped and the user waits for the callback.
            if (uncancelable)
            {
                dialog.SetCanceledOnTouchOutside(false);
                dialog.SetCancelable(false);
            }

            alertDialogHelper.ShowSafe(dialog);
            
            return showCompletionSource.Task;
        }

        /// <summary>
        /// Inflates the wait_window layout without a parent and puts the message into its text
        /// view.
        /// </summary>
        private Android.Views.View InflateView(string message)
        {
            Android.Views.View view = GetLayoutInflater()
                .Inflate(Resource.Layout.wait_window, null);
            view.FindViewById<Android.Widget.TextView>(Resource.Id.waitUserInteractionTextView).Text = message;
            return view;
        }

        /// <summary>
        /// The inflater gets its context from ContextKeeper at the moment of use, under the
        /// LayoutInflation purpose; the builder below does the same under ShowDialog.
        /// </summary>
        private Android.Views.LayoutInflater? GetLayoutInflater()
        {
            return Android.Views.LayoutInflater.From(
                Keepers.ContextKeeper.Instance.SafetyGet(Keepers.ContextGet.LayoutInflation));
        }

        private AlertDialog.Builder CreateBuilder()
        {
            return new AlertDialog.Builder(
                Keepers.ContextKeeper.Instance.SafetyGet(Keepers.ContextGet.ShowDialog));
        }

        /// <summary>
        /// Java-callable adapter that turns the dialog's cancel callback into a plain Action.
        /// </summary>
        private class CancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
        {
            private readonly Action cancelAction;

            public CancelListener(Action cancelAction)
            {
                this.cancelAction = cancelAction;
            }

            public void OnCancel(IDialogInterface? dialog)
            {
                cancelAction();
            }
        }
    }
}
