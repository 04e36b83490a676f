/*
 * Lets the user pick one of a contractor's bank accounts from a fullscreen list with search
 * hidden, and supplies the adapter that draws its rows. Bind wires an add button that takes the
 * contractor from the first listed account, sets a flag and opens the bank account edit screen for
 * that contractor. When the activity resumes with the flag set, it clears the flag and looks for
 * accounts of that contractor that were not listed before. If it finds any, it force-selects the
 * first one and closes the screen. The adapter lists every item unfiltered and hands row drawing
 * to BankAccountComboboxViewHolder.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.StateAlwaysVisible, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class ContractorBankAccountForComboboxActivity : BaseFullscreenComboboxActivity<ContractorBankAccount>
    {
        [Inject]
        private IScreenNavigator screenNavigator;
            
        /// <summary>
        /// Set only by the add button, so OnResume can tell that the return came from the edit
        /// screen; it is cleared there so later resumes skip the lookup.
        /// </summary>
        private bool GoToEditContractorBankAccountViewModel;
        protected override bool showSearch => false;

        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_contractor_combobox;
        }

        protected override BaseFullscreenComboboxListAdapter<ContractorBankAccount> GetAdapter()
        {
            return new ContractorBankAccountForComboboxFullscreenAdapter(
                LayoutInflater, Model.Items);
        }

        public override void Bind(ModelBinder binder)
        {
            base.Bind(binder);
                
            var addBankAccountButton = FindViewById<Button>(Resource.Id.contractor_combobox_add_button);
                
            binder.BindAction(addBankAccountButton.OnClick(), ()=>
            {
                // The contractor comes from the first listed account, so the button needs at least
                // one item: First() throws on an empty list.
                var contractor = Model.OrganizationScope.GetById<Contractor>(Model.Items.First().Data.ContractorId);
                GoToEditContractorBankAccountViewModel = true;
                // The contractor is passed as input data, so the edit screen creates the account
                // for the same contractor whose accounts are listed here.
                return new GoToFullscreenActionResult(typeof(EditContractorBankAccountViewModel), ScreenHistory.NoHistory,
                    new EditContractorBankAccountViewModel.InputData(contractor));
            });
        }
            
        protected override void OnResume()
        {
            base.OnResume();
            if (GoToEditContractorBankAccountViewModel)
            {
                // Cleared before the lookup, so a resume that finds no new account does not repeat
                // it.
                GoToEditContractorBankAccountViewModel = false;
                var contractorId = Model.Items.First().Data.ContractorId;
                // Snapshot of the ids already offered; any account of the same contractor outside
                // this set counts as newly created. Example: listed ids 1 and 2, scope holds 1, 2
                // and 3 for that contractor, so newBankAccounts is [3].
                var oldBankAccountsIds = Model.Items.Select(x => x.Data.Id).ToArray();

                var newBankAccounts = Model.OrganizationScope.Select<ContractorBankAccount>().Where(x => x.ContractorId == contractorId).ToArray()
                    .Where(x=>!oldBankAccountsIds.Contains(x.Id))
                    .ToArray();

                // When the edit screen was left without saving, nothing new is found and the list
                // stays open unchanged.
                if (newBankAccounts.Any())
                {
                    // The new account is not among Model.Items, so it is wrapped in a fresh
                    // ComboboxDataWrap and forced as the selection; the screen is closed only
                    // after that.
                    Model.ForceSelectItem(
                        new ComboboxDataWrap<ContractorBankAccount> {Data = newBankAccounts.First()});
                    screenNavigator.Close();
                }
                    
            }
        }
    }

    public class ContractorBankAccountForComboboxFullscreenAdapter : BaseFullscreenComboboxListAdapter<ContractorBankAccount>
    {
        public ContractorBankAccountForComboboxFullscreenAdapter(LayoutInflater layoutInflater, ComboboxDataWrap<ContractorBankAccount>[] items)
            : base(layoutInflater, items)
        {
        }

        protected override int GetItemLayoutId()
        {
            return Resource.Layout.row_items_bank_account_fullscreen_combobox;
        }

        /// <summary>
        /// Ignores the text and returns every item, since search is hidden for this list.
        /// </summary>
        protected override ComboboxDataWrap<ContractorBankAccount>[] FilterItems(string text, ComboboxDataWrap<ContractorBankAccount>[] originalItems)
        {
            return originalItems;
        }

        protected override BaseViewHolder<ComboboxDataWrap<ContractorBankAccount>> GetViewHolder(View view)
        {
            return new SimpleViewHolder(view);
        }

        /// <summary>
        /// The base holder gets the item first, then BankAccountComboboxViewHolder fills the row
        /// from the account and its Selected flag.
        /// </summary>
        private class SimpleViewHolder : BaseViewHolder<ComboboxDataWrap<ContractorBankAccount>>
        {
            private readonly BankAccountComboboxViewHolder bankAccountComboboxViewHolder;

            public SimpleViewHolder(View itemView) : base(itemView)
            {
                bankAccountComboboxViewHolder = new BankAccountComboboxViewHolder(itemView);
            }

            public override void UpdateData(ComboboxDataWrap<ContractorBankAccount> item, int position)
            {
                base.UpdateData(item, position);

                bankAccountComboboxViewHolder.UpdateData(item.Data, item.Selected);
            }
        }
    }
}
