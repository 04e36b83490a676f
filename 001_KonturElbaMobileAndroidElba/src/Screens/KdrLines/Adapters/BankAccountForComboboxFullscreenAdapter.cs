/*
 * Lists bank accounts for the fullscreen combobox and inflates bank_account_combobox_list_item for
 * each row. Search text is ignored, so filtering never removes an account. Rows are bound by a
 * small view holder: the base class binds first, then the holder passes the account and its
 * selected flag to BankAccountComboboxViewHolder, which fills the row's views.
 */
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
    public class BankAccountForComboboxFullscreenAdapter
        : BaseFullscreenComboboxListAdapter<BankAccount>
    {
        public BankAccountForComboboxFullscreenAdapter(
            LayoutInflater layoutInflater,
            ComboboxDataWrap<BankAccount>[] items) : base(layoutInflater, items)
        {
        }

        
        protected override int GetItemLayoutId()
        {
            return Resource.Layout.bank_account_combobox_list_item;
        }

        /// <summary>
        /// Returns the given array unchanged whatever the text is, including empty or null text.
        /// </summary>
        protected override ComboboxDataWrap<BankAccount>[] FilterItems(
            string text,
            ComboboxDataWrap<BankAccount>[] originalItems)
        {
            return originalItems;
        }

        protected override BaseViewHolder<ComboboxDataWrap<BankAccount>> GetViewHolder(View view)
        {
            return new SimpleViewHolder(view);
        }


        private class SimpleViewHolder : BaseViewHolder<ComboboxDataWrap<BankAccount>>
        {
            /// <summary>
            /// Holds the lookups of the row's child views, which are made once when this holder is
            /// created.
            /// </summary>
            private readonly BankAccountComboboxViewHolder bankAccountComboboxViewHolder;

            public SimpleViewHolder(View itemView) : base(itemView)
            {
                bankAccountComboboxViewHolder = new BankAccountComboboxViewHolder(itemView);
            }

            /// <summary>
            /// The base binding runs first and the shared holder draws the account and check mark
            /// after it, so the holder's settings are the last ones applied to the row.
            /// </summary>
            public override void UpdateData(ComboboxDataWrap<BankAccount> item, int position)
            {
                base.UpdateData(item, position);

                bankAccountComboboxViewHolder.UpdateData(item.Data, item.Selected);
            }
        }
    }
}
