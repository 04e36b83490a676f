/*
 * Draws one row of the bank-account filter combobox. A row with a bank account shows its number
 * through AccountNumberSplit, the bank name with the account comment on a second line, and a bank
 * icon. A row whose BankAccount is null stands for picking every account, so it shows a fixed
 * caption and hides the name and icon.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.UI;
using Object = Java.Lang.Object;
using Kontur.Elba.Mobile.Core.Business.BankAccounts;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    public class FilterBankAccountComboboxAdapter : SimpleComboboxAdapter<FilterBankAccount>
    {
        protected override View GetContent(LayoutInflater layoutInflater, View convertView, ViewGroup parent,FilterBankAccount data)
        {
            // The spinner hands back a previously inflated row when it has one. A fresh row is
            // inflated only when none is given.
            if (convertView == null)
            {
                convertView = layoutInflater.Inflate(Resource.Layout.x_simple_spinner_with_icon_item, parent, attachToRoot: false);
            }

            TextView bankAccountTextView = convertView.FindViewById<TextView>(Resource.Id.account_text);
            TextView nameTextView = convertView.FindViewById<TextView>(Resource.Id.bank_name);
            ImageView iconImageView = convertView.FindViewById<ImageView>(Resource.Id.bank_icon);
            if (data.BankAccount != null)
            {
                // The comment is prefixed with a newline so it sits under the bank name. An empty
                // comment adds nothing.
                var comment = data.BankAccount.Comment.IsFilled() ? string.Concat("\n", data.BankAccount.Comment) : "";
                bankAccountTextView.Text = data.BankAccount.AccountNumber.AccountNumberSplit();
                nameTextView.Text = data.BankAccount.BankName + comment;
                nameTextView.Visibility = ViewStates.Visible;
                iconImageView.Visibility = ViewStates.Visible;
                // The icon name from BankIconRegistry is resolved to a drawable resource id by
                // name. Android's GetIdentifier yields 0 when no such drawable exists.
                string iconName = BankIconRegistry.TryGetIconName(data.BankAccount);
                var imageId = parent.Context.Resources.GetIdentifier(iconName, "drawable", parent.Context.PackageName);
                if (parent?.Context == null)
                    return convertView;
                iconImageView.SetImageResource(imageId);
            }
            else
            {
                bankAccountTextView.Text = "Выбрать все расчётные счета";
                nameTextView.Visibility = ViewStates.Gone;
                iconImageView.Visibility = ViewStates.Gone;
            }

            return convertView;
        }

        protected override bool NeedDivider => false;
    }
}
