/*
 * Supplies combobox rows for background update modes and titles each row with the caption that
 * BackgroundUpdateModeCaptionHelper gives for that mode.
 */
using Android.Views;
using Android.Widget;

using Kontur.Elba.Mobile.AndroidElba.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    public class BackgroundUpdateModeAdapter
        : SimpleTextComboboxAdapter<BackgroundUpdateMode>
    {
        /// <summary>
        /// Returning false asks the base adapter to draw no divider between rows.
        /// </summary>
        protected override bool NeedDivider => false;


        protected override string GetTitle(BackgroundUpdateMode item)
        {
            return BackgroundUpdateModeCaptionHelper.GetTitle(item);
        }
    }
}
