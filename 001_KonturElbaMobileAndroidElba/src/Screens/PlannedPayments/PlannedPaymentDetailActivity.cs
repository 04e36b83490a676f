/*
 * Shows one planned payment for viewing: its general data, a set of budget-payment fields, its
 * status, any connected payment, and buttons to pay or delete it. OnActivityCreate caches the
 * views. Bind maps each text, hint and visibility to a view-model property and each tap to a
 * view-model method. Each OnResume reloads from the model when NeedReloadData is set, then raises
 * OnReload, which Bind wires to ReloadDataFromWebIfNeed, so returning to the screen can refresh
 * its data. The menu's edit item is shown according to Model.CanEdit and raises OnEditClick, which
 * leads to Model.GoToPlannedPaymentEdit.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Android.App;
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PlannedPayments
{
    [InnerPageStyle]
    [Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class PlannedPaymentDetailActivity : BaseElbaActivity<PlannedPaymentDetailViewModel>
    {
        /// <summary>
        /// View references filled by OnActivityCreate; Bind reads every one of them, so
        /// OnActivityCreate must have run first.
        /// </summary>
        private LabeledTextView operationTypeLabeledTextView;
        private LabeledTextView contractorLabeledTextView;
        private LabeledTextView sumLabeledTextView;
        private LabeledTextView ndsLabeledTextView;
        private LabeledTextView dateLabeledTextView;
        private LabeledTextView purposeLabeledTextView;
        private LabeledArrowButton statusLabeledArrowButton;
        private LabeledArrowButton connectedPaymentLabeledArrowButton;
        private Button bluePayButton;
        private Button whitePayButton;
        private Button deleteButton;
        private View generalPaymentDataContainer;
        private LabeledTextView budgetPlannedPaymentTypeLabeledTextView;
        private LabeledTextView taxOrContributionTypeLabeledTextView;
        private LabeledTextView kbkLabeledTextView;
        private LabeledTextView oktmoLabeledTextView;
        private LabeledTextView ifnsLabeledTextView;
        private LabeledTextView taxationTypeLabeledTextView;
        private LabeledTextView paymentBasisTypeLabeledTextView;
        private LabeledTextView paymentBasisDateLabeledTextView;
        private LabeledTextView paymentBasisNumberLabeledTextView;
        private LabeledTextView budgetPlannedPaymentContributionTypeLabeledTextView;
        private LabeledTextView fssCodeLabeledTextView;
        private LabeledTextView pfrLabeledTextView;
        private LabeledTextView taxDestinationLabeledTextView;
        private SpecialTextView bottomSpecialTextView;
        private LabeledTextView paymentBasisPeriodLabeledTextView;

        /// <summary>
        /// Both events start with an empty handler, so they can be raised before Bind subscribes to
        /// them without a null check.
        /// </summary>
        public event Action OnReload = () => { };
        public event Action OnEditClick = () => { };

        protected override int GetLayoutId()
        {
            return Resource.Layout.PlannedPaymentPaymentDetailLayout;
        }

        protected override void OnActivityCreate()
        {
            budgetPlannedPaymentTypeLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailBudgetPlannedPaymentTypeLabeledTextView);
            taxOrContributionTypeLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailTaxOrContributionTypeLabeledTextView);
            kbkLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailKbkLabeledTextView);
            oktmoLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailOktmoLabeledTextView);
            ifnsLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailIfnsLabeledTextView);
            taxationTypeLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailTaxationTypeLabeledTextView);
            paymentBasisTypeLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailPaymentBasisTypeLabeledTextView);
            paymentBasisDateLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailPaymentBasisDateLabeledTextView);
            paymentBasisPeriodLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailPaymentBasisPeriodLabeledTextView);
            paymentBasisNumberLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailPaymentBasisNumberLabeledTextView);
            budgetPlannedPaymentContributionTypeLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailBudgetPlannedPaymentContributionTypeLabeledTextView);
            fssCodeLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailFssCodeLabeledTextView);
            pfrLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailPfrLabeledTextView);
            taxDestinationLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailTaxDestinationLabeledTextView);
            // The general-data container is shown or hidden as a whole; Bind drives it through
            // ShowGeneralDataContainer.
            generalPaymentDataContainer = FindViewById(Resource.Id.PlannedPaymentPaymentDetailGeneralDataContainer);
            
            operationTypeLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailOperationTypeLabeledTextView);
            contractorLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailContractorLabeledTextView);
            sumLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailSumLabeledTextView);
            ndsLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailNdsLabeledTextView);
            dateLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailDateLabeledTextView);
            purposeLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PlannedPaymentPaymentDetailPurposeLabeledTextView);
            statusLabeledArrowButton = FindViewById<LabeledArrowButton>(Resource.Id.PlannedPaymentPaymentDetailStatusLabeledArrowButton);
            bluePayButton = FindViewById<Button>(Resource.Id.PlannedPaymentPaymentDetailBlueButtonPayment);
            whitePayButton = FindViewById<Button>(Resource.Id.PlannedPaymentPaymentDetailWhiteButtonPayment);
            connectedPaymentLabeledArrowButton = FindViewById<LabeledArrowButton>(Resource.Id.PlannedPaymentPaymentDetailConnectedPaymentLabeledArrowButton);
            deleteButton = FindViewById<Button>(Resource.Id.PlannedPaymentPaymentDetailButtonDelete);
            bottomSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.PlanneadPaymentDetailBottomSpecialTextView);
        }

        protected override void OnResume()
        {
            // The local reload runs first, and only when the model has flagged it. The web check
            // wired to OnReload then runs on every resume, before base.OnResume.
            if (Model.NeedReloadData)
            {
                Model.ReloadData();
            }

            OnReload();

            base.OnResume();
        }

        public override void Bind(ModelBinder binder)
        {
            // A single flag toggles the whole general-data block instead of each of its fields.
            binder.Bind(() => generalPaymentDataContainer.Visibility, () => Model.ShowGeneralDataContainer.ToVisible());

            binder.Bind(() => budgetPlannedPaymentTypeLabeledTextView.Text, () => Model.BudgetPlannedPaymentType);
            binder.Bind(() => taxOrContributionTypeLabeledTextView.Text, () => Model.TaxOrContributionTypeCaption);
            binder.Bind(() => kbkLabeledTextView.Text, () => Model.Kbk);
            binder.Bind(() => oktmoLabeledTextView.Text, () => Model.Oktmo);
            binder.Bind(() => ifnsLabeledTextView.Text, () => Model.Infns);
            binder.Bind(() => taxationTypeLabeledTextView.Text, () => Model.TaxationType);
            binder.Bind(() => paymentBasisTypeLabeledTextView.Text, () => Model.PaymentBasisType);
            binder.Bind(() => paymentBasisDateLabeledTextView.Text, () => Model.PaymentBasisDate);
            // The payment-basis date and number rows bind both value and hint, so their labels can
            // change with the model as well as their contents.
            binder.Bind(() => paymentBasisDateLabeledTextView.Hint, () => Model.PaymentBasisDateTitle);
            binder.Bind(() => paymentBasisNumberLabeledTextView.Text, () => Model.PaymentBasisNumber);
            binder.Bind(() => paymentBasisNumberLabeledTextView.Hint, () => Model.PaymentBasisNumberTitle);
            binder.Bind(() => paymentBasisPeriodLabeledTextView.Text, () => Model.PaymentBasisPeriod);
            binder.Bind(() => budgetPlannedPaymentContributionTypeLabeledTextView.Text, () => Model.BudgetPlannedPaymentContributionType);
            binder.Bind(() => fssCodeLabeledTextView.Text, () => Model.FssCode);
            binder.Bind(() => pfrLabeledTextView.Text, () => Model.Pfr);
            binder.Bind(() => taxDestinationLabeledTextView.Text, () => Model.TaxDestination);

            // Raised on each OnResume after any local reload, so the model can fetch fresh data
            // from the web when it decides it is needed.
            binder.BindAction(action => OnReload += action, () => Model.ReloadDataFromWebIfNeed());
                        
            binder.Bind(() => operationTypeLabeledTextView.Text, () => Model.OperationType);
            binder.Bind(() => contractorLabeledTextView.Text, () => Model.ContractorName);
            binder.Bind(() => sumLabeledTextView.Text, () => Model.Sum);
            binder.Bind(() => ndsLabeledTextView.Text, () => Model.Nds);
            binder.Bind(() => dateLabeledTextView.Text, () => Model.Date);
            binder.Bind(() => purposeLabeledTextView.Text, () => Model.Purpose);
            binder.Bind(() => statusLabeledArrowButton.Text, () => Model.Status);

            // Two pay buttons share the same action; their separate visibility flags, for a
            // not-paid and for a paid payment, decide when each one appears.
            binder.BindAction(bluePayButton.OnClick(), () => Model.Pay());
            binder.BindAction(whitePayButton.OnClick(), () => Model.Pay());
            binder.BindAction(deleteButton.OnClick(), () => Model.Delete());

            binder.Bind(() => bluePayButton.Visibility, () => Model.ShowPayButtonForNotPaid.ToVisible());
            binder.Bind(() => whitePayButton.Visibility, () => Model.ShowPayButtonForPaid.ToVisible());
            binder.Bind(() => deleteButton.Visibility, () => Model.ShowDeleteButton.ToVisible());

            // Tapping the status row hands the status change to the model.
            binder.BindAction(statusLabeledArrowButton.OnClick(), () => Model.ChangeStatus());

            binder.Bind(() => connectedPaymentLabeledArrowButton.Visibility, () => Model.ShowConnectedPayment.ToVisible());
            binder.Bind(() => connectedPaymentLabeledArrowButton.Text, () => Model.ConnectedPaymentTitle);
            binder.BindAction(connectedPaymentLabeledArrowButton.OnClick(), () => Model.GoToConnectedPayment());

            // The connected-payment row is set up once here, outside the binder: its multiline
            // caption is turned on and its hint is set to an empty string, while its title stays
            // bound above.
            connectedPaymentLabeledArrowButton.TurnOnMultilineCaption();
            connectedPaymentLabeledArrowButton.Hint = "";

            // Subscribes Model.GoToPlannedPaymentEdit to OnEditClick, which OnOptionsItemSelected
            // raises when the edit menu item is tapped.
            binder.BindAction(action => OnEditClick += action, () => Model.GoToPlannedPaymentEdit());


            // The bottom note is rendered from HTML, opens the payment in a browser when tapped,
            // and is visible only while ShowCantEditText is true.
            binder.Bind(() => bottomSpecialTextView.Html, () => Model.BottomHTML);
            binder.BindAction(bottomSpecialTextView.OnClick(), () => Model.GoToPaymentInBrowser());
            binder.Bind(() => bottomSpecialTextView.IsVisible, () => Model.ShowCantEditText);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.PlannedPaymentDetailMenu, menu);

            // The edit item's visibility is read from Model.CanEdit only when the menu is created
            // and is not bound, so a later change to CanEdit shows only after the menu is rebuilt.
            var editItem = menu.FindItem(Resource.Id.action_planned_payment_detail_edit);
            editItem.SetVisible(Model.CanEdit);

            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the edit item is handled here, and returning true marks it as consumed; any
            // other item goes to the base implementation.
            if (item.ItemId == Resource.Id.action_planned_payment_detail_edit)
            {
                OnEditClick();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
