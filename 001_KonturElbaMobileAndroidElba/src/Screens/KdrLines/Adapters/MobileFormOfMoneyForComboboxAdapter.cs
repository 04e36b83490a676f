/*
 * Text combobox adapter for form-of-money items. Each option shows the item's Caption unchanged,
 * with no dividers between rows.
 */
using Kontur.Elba.Mobile.AndroidElba.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.KdrLines;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    public class MobileFormOfMoneyForComboboxAdapter : SimpleTextComboboxAdapter<MobileFormOfMoneyForComboboxItem>
    {
        protected override string GetTitle(MobileFormOfMoneyForComboboxItem item)
        {
            return item.Caption;
        }

        protected override bool NeedDivider => false;
    }
}
