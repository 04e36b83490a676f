/*
 * Fills one bank account row of a combobox list: the icon, the bank name, the formatted account
 * number and a sub-caption, plus a check mark when the row is selected. The constructor looks up
 * the child views once, and every UpdateData call reuses them. The cash pseudo-account, recognised
 * by BankAccountHelpers.CashId, gets a fixed two-line caption and the cash icon instead of bank
 * details.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;

using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    public class BankAccountComboboxViewHolder
    {
        private readonly View view;
        private readonly ImageView iconImage;
        private readonly TextView numberTextView;
        private readonly TextView captionTextView;
        private readonly TextView subCaptionTextView;
        private readonly View checkboxImageView;


        public BankAccountComboboxViewHolder(View itemView)
        {
            view = itemView;
            iconImage = view.FindViewById<ImageView>(Resource.Id.icon_image);
            captionTextView = view.FindViewById<TextView>(Resource.Id.caption_text_view);
            numberTextView = view.FindViewById<TextView>(Resource.Id.number_text_view);
            subCaptionTextView = view.FindViewById<TextView>(Resource.Id.sub_caption_text_view);
            checkboxImageView = view.FindViewById(Resource.Id.item_selected_image);
        }


        /// <summary>
        /// Returns without touching any view when the row has no context, because the icon lookup
        /// below needs Context.Resources and PackageName. Each branch sets the visibility of every
        /// view it uses. So if the same views are bound to an account after a cash row, the caption
        /// and sub-caption come back.
        /// </summary>
        public void UpdateData(BankAccount bankAccount, bool selected)
        {
            if (view?.Context == null)
            {
                return;
            }

            checkboxImageView.Visibility = selected.ToVisible();

            if (bankAccount.Id == BankAccountHelpers.CashId)
            {
                numberTextView.Text = "Наличными или через\nЮMoney";
                subCaptionTextView.Visibility = ViewStates.Gone;
                captionTextView.Visibility = ViewStates.Gone;
                iconImage.SetImageResource(Resource.Drawable.cash);
                return;
            }

            // The icon is found by name at run time: GetIdentifier looks for a drawable with that
            // name in the app's own package.
            var iconName = BankIconRegistry.TryGetIconName(bankAccount);
            var drawableResourceId = view.Context.Resources.GetIdentifier(
                iconName,
                "drawable",
                view.Context.PackageName);

            iconImage.SetImageResource(drawableResourceId);
            captionTextView.Text = bankAccount.BankName;
            captionTextView.Visibility = ViewStates.Visible;
            numberTextView.Text = MoneyHelpers.GetCurrencySymbol(bankAccount.CurrencyCharCode) + " "
                                  + BankAccountHelpers.AccountNumberSplit(bankAccount.AccountNumber);

            var subCaptionText = BankAccountHelpers.GetBankSubCaptionText(bankAccount);
            subCaptionTextView.Text = subCaptionText;
            subCaptionTextView.Visibility = StringHelpers.IsFilled(subCaptionText).ToVisible();
        }
    }
}
