/*
 * Opens the fullscreen combobox for choosing a MobileNdsRate value, with search hidden and rows
 * drawn by NdsRateForComboboxAdapter. The class holds no state of its own.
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
    [InnerPageStyle]
    [Activity(
        WindowSoftInputMode = SoftInput.AdjustPan,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class NdsRateForComboboxFilterActivity
        : BaseFullscreenComboboxActivity<MobileNdsRate>
    {
        /// <summary>
        /// Search stays hidden, which matches the adapter: it returns every rate whatever text it
        /// gets.
        /// </summary>
        protected override bool showSearch => false;
        
        /// <summary>
        /// Creates a fresh adapter over the model's current Items on each call. Because no
        /// reference is kept, this activity cannot update the list later, unlike the pickers that
        /// store their adapter.
        /// </summary>
        protected override BaseFullscreenComboboxListAdapter<MobileNdsRate> GetAdapter()
        {
            return new NdsRateForComboboxAdapter(LayoutInflater, Model.Items);
        }
    }
}
