/*
 * Autocomplete screen for BankInfoForAutocomplete items. It reuses the generic
 * AutocompleteActivity and its AutocompleteViewModel, and only supplies the list adapter that
 * renders the entries.
 */
using Android.App;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.Business.Requisites;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors
{
    [Activity(WindowSoftInputMode=Android.Views.SoftInput.AdjustPan, ConfigurationChanges=Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    
    public class BankInfoForAutocompleteActivity : 
    AutocompleteActivity<AutocompleteViewModel<BankInfoForAutocomplete>, BankInfoForAutocomplete>
    {

        /// <summary>
        /// Supplies the base activity's list adapter. Each call builds a new
        /// SimpleAutocompleteListAdapter over the activity's LayoutInflater, with nothing cached
        /// between calls.
        /// </summary>
        protected override BaseAutocompleteListAdapter<BankInfoForAutocomplete> GetAdapter()
        {
            return new SimpleAutocompleteListAdapter<BankInfoForAutocomplete>(LayoutInflater);
        }

        
    }
}
