/*
 * Supplies combobox rows for tax scheme items, with no divider, and uses each item's own Caption
 * as the row title.
 */
using Android.Views;
using Android.Widget;

using Kontur.Elba.Mobile.AndroidElba.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    public class BankPaymentsTaxSchemeItemForComboboxAdapter
        : SimpleTextComboboxAdapter<BankPaymentsTaxSchemeItemForCombobox>
    {
        protected override bool NeedDivider => false;


        protected override string GetTitle(BankPaymentsTaxSchemeItemForCombobox item)
        {
            // The caption is shown exactly as given, with no formatting here.
            return item.Caption;
        }
    }
}
