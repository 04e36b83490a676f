/*
 * Fullscreen combobox list of contractor groups used by a filter. Each row shows the group's Name,
 * and the list narrows by case-insensitive substring match on that Name. Layout, dividers and the
 * check mark come from SimpleFullscreenComboboxListAdapter; this class defines only the text and
 * the filtering.
 */
using System;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters
{
    public class ContractorGroupItemForComboboxFilterAdapter : SimpleFullscreenComboboxListAdapter<ContractorGroupItemForComboboxFilter>
    {
        public ContractorGroupItemForComboboxFilterAdapter(LayoutInflater layoutInflater, ComboboxDataWrap<ContractorGroupItemForComboboxFilter>[] items)
            : base(layoutInflater, items)
        {
        }

        protected override string GetText(ComboboxDataWrap<ContractorGroupItemForComboboxFilter> data)
        {
            return data.Data.Name;
        }

        protected override ComboboxDataWrap<ContractorGroupItemForComboboxFilter>[] FilterItems(string text, ComboboxDataWrap<ContractorGroupItemForComboboxFilter>[] originalItems)
        {
            // Both sides are lowercased with invariant rules, so "Abc" matches "bc". An empty text
            // matches every item, because Contains("") is true.
            return originalItems.Where(x => x.Data.Name.ToLowerInvariant().Contains(text.ToLowerInvariant())).ToArray();
        }
    }
}
