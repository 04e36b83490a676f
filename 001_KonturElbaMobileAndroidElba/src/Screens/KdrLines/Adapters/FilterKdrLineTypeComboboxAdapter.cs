/*
 * Text combobox adapter for the incoming-line filter type. Each option's caption comes from
 * KdrLineHelpers.GetKdrLineIncomingFilterTypeName, and rows are drawn without dividers.
 */
using Kontur.Elba.Mobile.AndroidElba.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    public class FilterKdrLineTypeComboboxAdapter : SimpleTextComboboxAdapter<KdrLineIncomingFilterType>
    {
        protected override string GetTitle(KdrLineIncomingFilterType item)
        {
            return KdrLineHelpers.GetKdrLineIncomingFilterTypeName(item);
        }

        protected override bool NeedDivider => false;
    }
}
