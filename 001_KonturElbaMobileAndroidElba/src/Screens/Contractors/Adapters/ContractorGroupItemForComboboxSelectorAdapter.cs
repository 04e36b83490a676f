/*
 * Fullscreen combobox list of contractor groups used for selection. Each row shows the group's
 * Name, and typing keeps only groups whose Name contains the typed text, ignoring case. The check
 * mark and dividers are rendered by the inherited SimpleFullscreenComboboxListAdapter.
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
    public class ContractorGroupItemForComboboxSelectorAdapter : SimpleFullscreenComboboxListAdapter<ContractorGroupItemForComboboxSelector>
    {
        public ContractorGroupItemForComboboxSelectorAdapter(LayoutInflater layoutInflater, ComboboxDataWrap<ContractorGroupItemForComboboxSelector>[] items)
            : base(layoutInflater, items)
        {
        }

        protected override string GetText(ComboboxDataWrap<ContractorGroupItemForComboboxSelector> data)
        {
            return data.Data.Name;
        }

        protected override ComboboxDataWrap<ContractorGroupItemForComboboxSelector>[] FilterItems(string text, ComboboxDataWrap<ContractorGroupItemForComboboxSelector>[] originalItems)
        {
            // Both strings are lowercased with invariant culture rules. The result is a new array
            // in the same order as originalItems, and originalItems itself is left untouched.
            return originalItems.Where(x => x.Data.Name.ToLowerInvariant().Contains(text.ToLowerInvariant())).ToArray();
        }
    }
}
