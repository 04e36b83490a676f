/*
 * Shows bank accounts in a fullscreen combobox with no search box and a floating button for adding
 * an account. The button opens the bank account editor as a modal screen. When the editor returns
 * an assigned account, that account is added as the last, unselected entry. The stored adapter
 * then gets the longer list, and the model is told that its source items changed.
 */
using System.Linq;

using Android.App;
using Android.Content.PM;
using Android.Animation;
using Android.Graphics;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;
using Android.Widget;

using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    [InnerPageStyle]
    [Activity(
        WindowSoftInputMode = SoftInput.AdjustPan,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class BankAccountForComboboxActivity
        : BaseFullscreenComboboxActivity<BankAccount>
    {
        /// <summary>
        /// Kept from GetAdapter so that the editor's callback can push the longer list into the
        /// adapter now on screen.
        /// </summary>
        private BankAccountForComboboxFullscreenAdapter currentAdapter;


        protected override bool showSearch => false;

        protected override bool IsShowStaticFab => true;


        protected override BaseFullscreenComboboxListAdapter<BankAccount> GetAdapter()
        {
            currentAdapter = new BankAccountForComboboxFullscreenAdapter(LayoutInflater, Model.Items);
            return currentAdapter;
        }

        protected override void ClickOnStaticFAB()
        {
            AddBankAccount();
        }


        private void AddBankAccount()
        {
            var actionResult = new GoToModalFullScreenActionResult(
                typeof(EditBankAccountViewModel), null, data =>
                {
                    // The list stays as it is when the result is null, is of another type, has no
                    // account, or has an account for which IsAssigned is false.
                    if (data != null)
                    {
                        var editBankAccountViewModel = data as EditBankAccountViewModel;
                        if (editBankAccountViewModel == null
                            || editBankAccountViewModel.BankAccount == null
                            || !editBankAccountViewModel.BankAccount.IsAssigned())
                        {
                            return;
                        }

                        var newItem = new ComboboxDataWrap<BankAccount>
                        {
                            Data = editBankAccountViewModel.BankAccount,
                            LastItem = true,
                            Selected = false
                        };

                        // Concat copies the current items into a new array and puts the new entry
                        // after them; with three accounts, the adapter receives four.
                        var result = Model.Items.Concat(new[] { newItem }).ToArray();

                        currentAdapter.UpdateDataset(result);
                        Model.SetSourceItemsChanged();
                    }
                });

            // Navigation is modal, and the callback passed here runs the handler built above with
            // whatever data the editor returns.
            screenNavigator.GoTo(
                actionResult.TargetViewModel,
                callback: data =>
                {
                    actionResult.Callback(data);
                },
                isModal: true);
        }
    }
}
