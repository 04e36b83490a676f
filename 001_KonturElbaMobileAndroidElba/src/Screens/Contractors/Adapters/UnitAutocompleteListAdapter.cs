/*
 * Autocomplete list of UnitsNameAutocompleteItem entries. It adds nothing to
 * FactureAutocompleteListAdapter, so each row shows the item's text and a hide button.
 */
using Android.Views;
using Widget = Android.Widget;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Android.Views.InputMethods;
using Kontur.Elba.Mobile.AndroidElba.UI.List;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters
{
    public class UnitAutocompleteListAdapter : FactureAutocompleteListAdapter<UnitsNameAutocompleteItem>
    {
        public UnitAutocompleteListAdapter(LayoutInflater layoutInflater)
            : base(layoutInflater)
        {
        }
    }
}
