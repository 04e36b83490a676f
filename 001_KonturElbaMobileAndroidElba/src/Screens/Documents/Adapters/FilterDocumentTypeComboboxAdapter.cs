/*
 * Turns each optional document filter type, null included, into a combobox title through
 * GetGenetiveMultipleTitle, and draws the list without dividers.
 */
using Kontur.Elba.Mobile.AndroidElba.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents.Adapters
{
    public class FilterDocumentTypeComboboxAdapter : SimpleTextComboboxAdapter<FilterDocumentType?>
    {
        protected override string GetTitle(FilterDocumentType? item)
        {
            return item.GetGenetiveMultipleTitle();
        }

        protected override bool NeedDivider => false;
    }
}
