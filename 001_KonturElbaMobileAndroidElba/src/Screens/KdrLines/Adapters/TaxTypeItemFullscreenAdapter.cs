/*
 * Fullscreen combobox list of tax types that shows each item's Caption. FilterItems returns the
 * original items for any search text, so the whole list always stays visible.
 */
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.DomainModel;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    public class TaxTypeItemFullscreenAdapter : SimpleFullscreenComboboxListAdapter<TaxTypeItem>
    {
        public TaxTypeItemFullscreenAdapter(
            LayoutInflater layoutInflater,
            ComboboxDataWrap<TaxTypeItem>[] items)
            : base(layoutInflater, items)
        {
        }

        protected override ComboboxDataWrap<TaxTypeItem>[] FilterItems(string text, ComboboxDataWrap<TaxTypeItem>[] originalItems)
        {
            return originalItems;
        }

        protected override string GetText(ComboboxDataWrap<TaxTypeItem> data)
        {
            return data.Data.Caption;
        }
    }
}
