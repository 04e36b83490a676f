/*
 * Opens a selection list for items of type TData in one of two forms. If a registered full-screen
 * combobox activity implements IBaseFullscreenComboboxActivity<TData>, it returns a modal
 * full-screen result whose callback casts the data back to ComboboxResult<TData>. Otherwise it
 * finds the one concrete adapter for TData, fills it with the flattened input items and shows it
 * in an alert dialog. The returned task completes once an item is picked or the dialog is
 * cancelled. The dialog is kept in a field so its click and cancel handlers can dismiss it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using SimpleContainer;
using SimpleContainer.Annotations;

namespace Kontur.Elba.Mobile.AndroidElba.Business.Modals.Combobox
{
    public class GoToComboboxHelper : IGoToComboboxHelper
    {
        private readonly AlertDialogHelper alertDialogHelper;
        private readonly IComboboxListAdapter[] adapters;
        private AlertDialog alertDialog;
        private readonly Type[] fullScreenActivities;

        public GoToComboboxHelper(
            [NotNull] [ItemNotNull] IEnumerable<IComboboxListAdapter> adapters,
            [NotNull] IContainer container,
            [NotNull] AlertDialogHelper alertDialogHelper
        )
        {
            this.alertDialogHelper = alertDialogHelper;
            this.adapters = adapters.ToArray();
            // The implementations of the open generic BaseFullscreenComboboxActivity<> are read
            // from the container once, at construction.
            fullScreenActivities = container.GetImplementationsOf(typeof(BaseFullscreenComboboxActivity<>)).ToArray();
        }

        public async Task<IActionResult> GoToCombobox<TData>(
            ComboboxViewModelInputData<TData> input,
            Action<ComboboxResult<TData>> callback)
        {
            #region local methods

            // True only when the type implements the fullscreen activity interface closed over
            // exactly TData.
            bool IsInherited(Type type)
            {
                return type.GetInterfaces().SingleOrDefault(t =>
                        t.IsGenericType && t.GetGenericTypeDefinition() ==
                        typeof(IBaseFullscreenComboboxActivity<>) &&
                        t.GetGenericArguments()[0] == typeof(TData))
                       != null;
            }

            #endregion

            var taskCompletionSource = new TaskCompletionSource<IActionResult>();

            // The dialog is built on the context that ContextKeeper hands out for showing dialogs.
            var builder = new AlertDialog.Builder(ContextKeeper.Instance.SafetyGet(ContextGet.ShowDialog));
            var dataType = typeof(TData);
            if (fullScreenActivities.TrySingle(IsInherited, out _))
            {
                return new GoToModalFullScreenActionResult(typeof(ComboboxViewModel<TData>), input,
                    data => { callback((ComboboxResult<TData>)data); });
            }

            var comboboxListAdapter = (IComboboxListAdapter<TData>)
                adapters.SingleOrDefault(x =>
                {
                    // Every registered adapter must implement a generic IComboboxListAdapter<>
                    // interface; one that does not makes this lambda throw, whatever TData is.
                    // Abstract adapters never match.
                    var adapterInterface = x.GetType().GetInterfaces().SingleOrDefault(t =>
                        t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IComboboxListAdapter<>));
                    if (adapterInterface == null)
                        throw new Exception("Not found IComboboxListAdapter for type " + dataType.Name);
                    return !x.GetType().IsAbstract &&
                           adapterInterface.GetGenericArguments()[0] == dataType;
                });

            if (comboboxListAdapter == null)
            {
                throw new Exception("Not found IComboboxListAdapter or BaseFullscreenComboboxListAdapter for type " +
                                    typeof(TData).Name);
            }

            // Each entry of input.Items contributes its Value sequence, and all of them are
            // flattened, in order, into the adapter's data.
            comboboxListAdapter.SetData(input.Items.SelectMany(d => d.Value).ToArray());

            alertDialog = builder
                .SetTitle(input.Title)
                .SetAdapter(comboboxListAdapter,
                    (sender, args) =>
                    {
                        // args.Which is the clicked row position; GetRealItem maps it to the TData
                        // item, which is reported with a success flag of true.
                        callback(new ComboboxResult<TData>(true, comboboxListAdapter.GetRealItem(args.Which)));
                        alertDialog.Dismiss();
                        // TrySetResult tolerates a second completion, such as a cancel arriving
                        // after a click.
                        taskCompletionSource.TrySetResult(new NoActionResult());
                    })
                .SetOnCancelListener(new ActionDialogInterfaceOnCancelListener(() =>
                    {
                        alertDialog.Dismiss();
                        taskCompletionSource.TrySetResult(new NoActionResult());
                    }))
                .Create();

            alertDialogHelper.ShowSafe(alertDialog);

            // Waits until the user picks an item or cancels; the caller gets NoActionResult either
            // way, and the chosen value arrives only through the callback.
            await taskCompletionSource.Task;
            return new NoActionResult();
        }

        /// <summary>
        /// Shows no dialog; it returns full-screen navigation to ComboboxViewModel&lt;TData&gt;
        /// with ScreenHistory.ChangeCurrent.
        /// </summary>
        public Task<IActionResult> GoToFullScreenCombobox<TData>(
            ComboboxViewModelInputData<TData> input)
        {
            return Task.FromResult<IActionResult>(new GoToFullscreenActionResult(typeof(ComboboxViewModel<TData>),
                ScreenHistory.ChangeCurrent, input));
        }
    }
}
