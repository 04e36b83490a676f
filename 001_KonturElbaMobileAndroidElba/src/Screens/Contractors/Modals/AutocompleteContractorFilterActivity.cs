/*
 * Autocomplete picker for ContractorAutocompleteFilterItem entries. It swaps in its own filter
 * layout and renders items with the simple autocomplete adapter.
 */
using Android.App;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Modals
{
    [Activity(WindowSoftInputMode = Android.Views.SoftInput.AdjustPan, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    
    public class AutocompleteContractorFilterActivity : 
    AutocompleteActivity<AutocompleteViewModel<ContractorAutocompleteFilterItem>, ContractorAutocompleteFilterItem>
    {

        /// <summary>
        /// Replaces the base autocomplete layout with the contractors-filter layout resource.
        /// </summary>
        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_autocomplete_contractors_filter;
        }

        /// <summary>
        /// A fresh SimpleAutocompleteListAdapter is built on each call, with no caching.
        /// </summary>
        protected override BaseAutocompleteListAdapter<ContractorAutocompleteFilterItem> GetAdapter()
        {
            return new SimpleAutocompleteListAdapter<ContractorAutocompleteFilterItem>(LayoutInflater);
        }
    }
}
