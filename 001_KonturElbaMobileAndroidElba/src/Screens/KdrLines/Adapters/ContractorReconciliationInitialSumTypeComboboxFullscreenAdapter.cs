/*
 * Lists the kinds of initial reconciliation sum in a fullscreen combobox as simple text rows from
 * the base adapter. ReconciliationActHelper.GetSumString builds each row's text from the wrapped
 * value. Search text never narrows the list, because FilterItems hands back its input.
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
    public class ContractorReconciliationInitialSumTypeComboboxFullscreenAdapter
        : SimpleFullscreenComboboxListAdapter<ContractorReconciliationInitialSumType>
    {
        /// <summary>
        /// Passes the inflater and the wrapped items straight to the base adapter and keeps no
        /// state of its own.
        /// </summary>
        public ContractorReconciliationInitialSumTypeComboboxFullscreenAdapter(
            LayoutInflater layoutInflater,
            ComboboxDataWrap<ContractorReconciliationInitialSumType>[] items)
            : base(layoutInflater, items)
        {
        }

        /// <summary>
        /// Ignores the search text and returns the original array, so every item stays in the list
        /// whatever is typed.
        /// </summary>
        protected override ComboboxDataWrap<ContractorReconciliationInitialSumType>[] FilterItems(
            string text,
            ComboboxDataWrap<ContractorReconciliationInitialSumType>[] originalItems)
        {
            return originalItems;
        }

        /// <summary>
        /// Only the wrapped value goes to the helper; the wrapper's selected flag does not affect
        /// the text.
        /// </summary>
        protected override string GetText(ComboboxDataWrap<ContractorReconciliationInitialSumType> data)
        {
            return ReconciliationActHelper.GetSumString(data.Data);
        }
    }
}
