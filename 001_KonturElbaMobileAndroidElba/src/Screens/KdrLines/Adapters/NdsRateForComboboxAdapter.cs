/*
 * Lists MobileNdsRate values for a fullscreen combobox as plain text rows titled by
 * NdsHelpers.GetTitle. Dividers are forced on for every row, and search text never removes a rate
 * from the list.
 */
using Android.App;
using Android.Content.PM;
using Android.Animation;
using Android.Graphics;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;
using Android.Widget;

using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    public class NdsRateForComboboxAdapter
        : SimpleFullscreenComboboxListAdapter<MobileNdsRate>
    {
        /// <summary>
        /// Returning true asks the base adapter to draw a divider for every row.
        /// </summary>
        protected override bool ShowDividerAlways => true;


        public NdsRateForComboboxAdapter(
            LayoutInflater layoutInflater,
            ComboboxDataWrap<MobileNdsRate>[] items)
            : base(layoutInflater, items)
        {
        }

        /// <summary>
        /// Returns the original array whatever the text is, so filtering does nothing and the rows
        /// are always the full set.
        /// </summary>
        protected override ComboboxDataWrap<MobileNdsRate>[] FilterItems(
            string text,
            ComboboxDataWrap<MobileNdsRate>[] originalItems)
        {
            return originalItems;
        }

        /// <summary>
        /// Only the rate itself reaches the helper; the wrapper's Selected flag does not change the
        /// title.
        /// </summary>
        protected override string GetText(ComboboxDataWrap<MobileNdsRate> data)
        {
            return NdsHelpers.GetTitle(data.Data);
        }
    }
}
