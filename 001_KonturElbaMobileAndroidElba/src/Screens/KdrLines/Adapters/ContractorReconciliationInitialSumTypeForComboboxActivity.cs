/*
 * Opens the fullscreen combobox for choosing the kind of initial reconciliation sum. The search
 * box is turned off, and ContractorReconciliationInitialSumTypeComboboxFullscreenAdapter draws the
 * rows.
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
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    [InnerPageStyle]
    [Activity(
        WindowSoftInputMode = SoftInput.AdjustPan,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class ContractorReconciliationInitialSumTypeForComboboxActivity
        : BaseFullscreenComboboxActivity<ContractorReconciliationInitialSumType>
    {
        /// <summary>
        /// With search hidden there is no text to filter by; this matches the adapter's
        /// FilterItems, which returns every item anyway.
        /// </summary>
        protected override bool showSearch => false;
        
        /// <summary>
        /// Builds a new adapter over the model's current Items on each call, so nothing from an
        /// earlier call is reused. The activity keeps no reference to the adapter, so it cannot
        /// change the list itself later.
        /// </summary>
        protected override BaseFullscreenComboboxListAdapter<ContractorReconciliationInitialSumType> GetAdapter()
        {
            return new ContractorReconciliationInitialSumTypeComboboxFullscreenAdapter(
                LayoutInflater,
                Model.Items);
        }
    }
}
