/*
 * Lists reconciliation date entries in a fullscreen combobox as plain text rows that show each
 * entry's Name. FilterItems hands back its input unchanged, so search text never hides an entry.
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
    /// <summary>
    /// Uses the base simple-text row and supplies only the text and the unfiltered list.
    /// </summary>
    public class ReconciliationDateForComboboxFullscreenAdapter : SimpleFullscreenComboboxListAdapter<ReconciliationDateForCombobox>
    {
        public ReconciliationDateForComboboxFullscreenAdapter(
            LayoutInflater layoutInflater,
            ComboboxDataWrap<ReconciliationDateForCombobox>[] items)
            : base(layoutInflater, items)
        {
        }

        /// <summary>
        /// The text argument is never read, so an empty, null or partial query returns the same
        /// array.
        /// </summary>
        protected override ComboboxDataWrap<ReconciliationDateForCombobox>[] FilterItems(
            string text,
            ComboboxDataWrap<ReconciliationDateForCombobox>[] originalItems)
        {
            return originalItems;
        }

        /// <summary>
        /// The row shows Name as it is, and a null Name is passed on to the base row unchanged.
        /// </summary>
        protected override string GetText(ComboboxDataWrap<ReconciliationDateForCombobox> data)
        {
            return data.Data.Name;
        }
    }
}
