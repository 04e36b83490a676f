/*
 * Builds one row view per bank account for a quasi-list from a BankAccountViewData item. GetView
 * inflates a fresh layout on every call and looks up a drawable by the icon name that
 * BankIconRegistry returns. It then writes the bank name, a currency-prefixed account number and
 * an optional sub-caption. The arrow shows only when the item is clickable, and the adapter keeps
 * no state besides the inflater.
 */
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters
{
    public class BankAccountQuasiListAdapter : QuasiListAdapter
    {
        private readonly LayoutInflater layoutInflater;

        public BankAccountQuasiListAdapter(LayoutInflater layoutInflater)
        {
            this.layoutInflater = layoutInflater;
        }

        public View GetView(object item)
        {
            // Inflated with no parent root, so the row is not attached to any container here.
            var view = layoutInflater.Inflate(Resource.Layout.item_bank_account_list, null);
            // The cast throws InvalidCastException if the list hands over anything other than
            // BankAccountViewData.
            var data = (BankAccountViewData) item;
            var bankAccount = data.BankAccount;
            var iconName = BankIconRegistry.TryGetIconName(bankAccount);
            // The resource lookup below needs a Context, so without one the bare inflated view (or
            // null) is returned unfilled.
            if (view?.Context == null)
            {
                return view;
            }
            // The icon is resolved by name at runtime, and Android's GetIdentifier returns 0 when
            // no drawable of that name exists.
            var imageResourceId = view.Context.Resources.GetIdentifier(iconName, "drawable", view.Context.PackageName);
            var iconView = view.FindViewById<ImageView>(Resource.Id.BankAccountsListIcon);
            var bankNameView = view.FindViewById<TextView>(Resource.Id.BankAccountsListBankName);
            var accountNumberView = view.FindViewById<TextView>(Resource.Id.BankAccountsListAccountNumber);
            var subCaptionView = view.FindViewById<TextView>(Resource.Id.BankAccountsListSubCaption);
            var arrowView = view.FindViewById<View>(Resource.Id.BankAccountsListArrow);

            iconView.SetImageResource(imageResourceId);

            bankNameView.Text = bankAccount.BankName;

            // The text is the currency symbol, one space, then the account number as grouped by
            // AccountNumberSplit.
            accountNumberView.Text = MoneyHelpers.GetCurrencySymbol(bankAccount.CurrencyCharCode) + " " +
                                     BankAccountHelpers.AccountNumberSplit(bankAccount.AccountNumber);

            var subCaption = BankAccountHelpers.GetBankSubCaptionText(bankAccount);
            subCaptionView.Text = subCaption;
            // When IsFilled is false the sub-caption row is hidden, so it leaves no blank line.
            subCaptionView.Visibility = subCaption.IsFilled().ToVisible();

            arrowView.Visibility = data.Clickable.ToVisible();

            return view;
        }

        public int? GetDividerLayoutId()
        {
            return null;
        }
    }
}
