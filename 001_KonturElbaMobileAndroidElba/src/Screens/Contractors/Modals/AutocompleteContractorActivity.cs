/*
 * Contractor autocomplete picker built on the generic AutocompleteActivity. It lists
 * ContractorAutocompleteItem entries through a simple adapter and adds a static floating button
 * that opens contractor creation.
 */
using Android.App;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Modals
{
    [Activity(WindowSoftInputMode = Android.Views.SoftInput.AdjustPan, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    
    public class AutocompleteContractorActivity : 
    AutocompleteActivity<AutocompleteViewModel<ContractorAutocompleteItem>, ContractorAutocompleteItem>
    {

        protected override bool IsShowStaticFab => true;

        /// <summary>
        /// Opens the creation screen with ScreenHistory.Last, whereas the FAB in
        /// ContractorsListActivity passes ScreenHistory.First.
        /// </summary>
        protected override void ClickOnStaticFAB()
        {
            screenNavigator.GoTo(typeof(CreateContractorFromFocusViewModel), ScreenHistory.Last);
        }

        /// <summary>
        /// A new adapter is built on each call, as in the other autocomplete screens.
        /// </summary>
        protected override BaseAutocompleteListAdapter<ContractorAutocompleteItem> GetAdapter()
        {
            return new SimpleAutocompleteListAdapter<ContractorAutocompleteItem>(LayoutInflater);
        }
    }
}
