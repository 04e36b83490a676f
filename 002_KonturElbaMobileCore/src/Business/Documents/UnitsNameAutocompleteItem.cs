/*
 * Wraps one unit name as an autocomplete entry whose text value is the name itself.
 */
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class UnitsNameAutocompleteItem : IAutocompleteSourceItem<UnitsNameAutocompleteItem>
    {
        public string Name { get; set; }

        public string GetTextValue()
        {
            return Name;
        }

        public bool LastItem { get; set; }
    }
}
