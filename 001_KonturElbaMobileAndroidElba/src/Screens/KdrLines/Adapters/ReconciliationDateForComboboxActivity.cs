/*
 * Opens the fullscreen combobox for choosing a reconciliation date entry, with search hidden.
 * Unlike the sibling pickers, it builds its adapter on first use and keeps it, so every call gets
 * the same adapter.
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

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    [InnerPageStyle]
    [Activity(
        WindowSoftInputMode = SoftInput.AdjustPan,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class ReconciliationDateForComboboxActivity
        : BaseFullscreenComboboxActivity<ReconciliationDateForCombobox>
    {
        /// <summary>
        /// Null until the first GetAdapter call; after that it holds the one adapter this activity
        /// uses.
        /// </summary>
        private ReconciliationDateForComboboxFullscreenAdapter adapter;


        protected override bool showSearch => false;


        protected override BaseFullscreenComboboxListAdapter<ReconciliationDateForCombobox> GetAdapter()
        {
            // The ?? builds the adapter only while the field is still null. Later calls return the
            // same instance, which was built over Model.Items as they were at the first call.
            return adapter ?? (adapter = new ReconciliationDateForComboboxFullscreenAdapter(LayoutInflater, Model.Items));
        }
    }
}
