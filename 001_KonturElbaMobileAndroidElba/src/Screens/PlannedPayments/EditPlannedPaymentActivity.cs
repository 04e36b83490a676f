/*
 * Runs the Android screen for creating or editing a planned payment on top of an
 * EditPlannedPaymentViewModel. OnActivityCreate looks up every widget into fields, and Bind then
 * pairs those widgets with model properties and commands through a ModelBinder, so the lookups
 * must happen before Bind. Bind also subscribes to the model's validation error-list updates,
 * which set the values that depend on the error view's count directly. OnResume reloads contractor
 * data when the model asks for it, and the toolbar's save item raises OnSaveClick, which Bind
 * routes to Model.Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Widget;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PlannedPayments
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class EditPlannedPaymentActivity: BaseElbaActivity < EditPlannedPaymentViewModel >
    {
        /// <summary>
        /// View references filled in OnActivityCreate and read by the binding expressions and the
        /// validation handler in Bind.
        /// </summary>
        private QuasiEditLabeledArrowButton operationTypeQuasiEditLabeledArrowButton;
        private QuasiEditLabeledArrowButton ndsQuasiEditLabeledArrowButton;
        private QuasiEditLabeledArrowButton contractorLabeledQuasiEditLabeledArrowButton;
        private QuasiEditLabeledArrowButton contractorBankAccountQuasiEditLabeledArrowButton;
        private LabeledDecimalEditText sumDecimalEditText;
        private LabeledEditText dateLabeledEditText;
        private LabeledDecimalEditText sumUsnDecimalEditText;
        private LabeledEditText purposeLabeledEditText;
        private ErrorView errorView;
        private NestedScrollView mainScrollView;
        /// <summary>
        /// Two alternative contractor-requisites error blocks, each with its own fill-requisites
        /// button: the plain one is used when the error view lists no other errors, the numbered
        /// one when it does.
        /// </summary>
        private View contractorRequisitesErrorBlock;
        private Button contractorRequisitesErrorFillRequisitesButton1;
        private Button contractorRequisitesErrorFillRequisitesButton2;
        private SpecialTextView contractorLabeledQuasiEditLabeledArrowButtonBottomSpecialTextView;
        private SpecialTextView purposeBottomHintSpecialTextView;
        private SpecialTextView purposeBottomHintErrorSpecialTextView;
        private TextView contractorRequisitesTextView;
        private View errorViewBottomPadding;
        private View contractorRequisitesErrorBlockWithNumbers;
        private TextView contractorRequisitesTextView2;
        /// <summary>
        /// Declared with new, so it hides an inherited member of the same name; this activity's
        /// code reads only this field.
        /// </summary>
        private new View createdFromDocumentListInfoBlock;

        /// <summary>
        /// Starts with an empty handler so it is never null, which lets OnOptionsItemSelected
        /// invoke it without a check.
        /// </summary>
        public event Action OnSaveClick = () => { };

        /// <summary>
        /// Kept from Bind so OnResume can call ScatterOnUiThread on it; if Bind has not run yet it
        /// is still null.
        /// </summary>
        public ModelBinder Binder { get; set; }

        #region Overrides of BaseElbaActivity<EditPlannedPaymentViewModel>

        protected override int GetLayoutId()
        {
            return Resource.Layout.Screen_EditPlannedPayment;
        }

        protected override void OnActivityCreate()
        {
            errorView = FindViewById<ErrorView>(Resource.Id.Screen_EditPlannedPayment_ErrorView);
            // The padding view is looked up inside the error view rather than the activity layout.
            errorViewBottomPadding = errorView.FindViewById(Resource.Id.ErrorView_BottomViewWithPadding);
            mainScrollView = FindViewById<NestedScrollView>(Resource.Id.Screen_EditPlannedPayment_ScrollView);
            operationTypeQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.Screen_PlannedPayment_Edit_OperationType_QuasiEditLabeledEditText);
            contractorLabeledQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.Screen_PlannedPayment_Edit_Contractor_QuasiEditLabeledEditText);
            contractorLabeledQuasiEditLabeledArrowButtonBottomSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.Screen_PlannedPayment_Edit_ContractorBottomSpecialTextView);
            contractorBankAccountQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.Screen_PlannedPayment_Edit_ContractorBankAccount_QuasiEditLabeledEditText);
            sumDecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.Screen_PlannedPayment_Edit_Sum_LabeledDecimalEditText);
            sumUsnDecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.Screen_PlannedPayment_Edit_SumUsn_LabeledDecimalEditText);
            ndsQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.Screen_PlannedPayment_Edit_Nds_QuasiEditLabeledEditText);
            dateLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.Screen_PlannedPayment_Edit_Date_LabeledEditText);
            purposeLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.Screen_PlannedPayment_Edit_PaymentPurpose_LabeledEditText);
            purposeBottomHintSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.Screen_PlannedPayment_Edit_PaymentPurpose_BottomHintSpecialTextView);
            purposeBottomHintErrorSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.Screen_PlannedPayment_Edit_PaymentPurpose_BottomHintWithErrorSpecialTextView);
            contractorRequisitesTextView = FindViewById<TextView>(Resource.Id.
                Screen_PlannedPayment_Edit_Contractor_ErrorRequisitesMissed_TextView);
            // Both requisites text views get the Roboto Light face right after lookup.
            FontHelpers.SetRobotoLight(contractorRequisitesTextView);
            contractorRequisitesTextView2 = FindViewById<TextView>(Resource.Id.
                Screen_PlannedPayment_Edit_Contractor_ErrorRequisitesMissed_WithNumbers_TextView);
            FontHelpers.SetRobotoLight(contractorRequisitesTextView2);
            contractorRequisitesErrorBlock = FindViewById(Resource.Id.Screen_PlannedPayment_Edit_Contractor_ErrorRequisitesMissed);
            contractorRequisitesErrorBlockWithNumbers = FindViewById(Resource
                .Id.Screen_PlannedPayment_Edit_Contractor_ErrorRequisitesMissed_WithNumbers);
            contractorRequisitesErrorFillRequisitesButton1 = FindViewById<Button>(Resource.Id.
                Screen_PlannedPayment_Edit_Contractor_ErrorRequisitesMissed_FillRequisitesButton);
            contractorRequisitesErrorFillRequisitesButton2 = FindViewById<Button>(Resource
                .Id.Screen_PlannedPayment_Edit_Contractor_ErrorRequisitesMissed_WithNumbers_FillRequisitesButton);
            createdFromDocumentListInfoBlock= FindViewById(Resource.Id.Screen_EditPlannedPayment_CreatedFromDocumentListInfoBlock);
        }

        public override void Bind(ModelBinder binder)
        {
            Binder = binder;
            // Each Bind call pairs a view property with a model expression, and BindAction below
            // pairs a click source with a model command.
            binder.Bind(() => operationTypeQuasiEditLabeledArrowButton.Text, () => Model.OperationType);
            binder.Bind(() => contractorLabeledQuasiEditLabeledArrowButton.Text, () => Model.ContractorName);
            binder.Bind(() => contractorBankAccountQuasiEditLabeledArrowButton.Text, () => Model.ContractorBankAccountText);
            binder.Bind(() => contractorBankAccountQuasiEditLabeledArrowButton.Visibility, () => Model.ShowContractorBankAccountSelector.ToVisible());

            binder.Bind(() => sumDecimalEditText.Sum, () => Model.Sum);
            binder.Bind(() => sumDecimalEditText.Enabled, () => Model.EditingSumEnabled);

            binder.Bind(() => sumUsnDecimalEditText.Sum, () => Model.UsnSum);
            binder.Bind(() => sumUsnDecimalEditText.Enabled, () => Model.EditingTaxEnabled);
            binder.Bind(() => sumUsnDecimalEditText.Visibility, () => Model.ShowUsnSum.ToVisible());

            binder.Bind(() => ndsQuasiEditLabeledArrowButton.Text, () => Model.NdsText);

            binder.Bind(() => dateLabeledEditText.Text, () => Model.DateText);

            binder.Bind(() => purposeLabeledEditText.Text, () => Model.Purpose);
            binder.Bind(() => purposeBottomHintSpecialTextView.IsVisible, () => Model.ShowPurposeBottomHintTextAndroidNoError);
            binder.Bind(() => purposeBottomHintErrorSpecialTextView.IsVisible, () => Model.ShowPurposeBottomHintTextAndroidWithError);
            binder.Bind(() => purposeBottomHintSpecialTextView.Text, () => Model.PurposeBottomHintText);
            binder.Bind(() => purposeBottomHintErrorSpecialTextView.Text, () => Model.PurposeBottomHintText);

            // When EditingFullyEnabled is false, operation type, contractor and bank account are
            // all disabled together; sum and tax have their own flags.
            binder.Bind(() => operationTypeQuasiEditLabeledArrowButton.Enabled, () => Model.EditingFullyEnabled);
            binder.Bind(() => contractorLabeledQuasiEditLabeledArrowButton.Enabled, () => Model.EditingFullyEnabled);
            binder.Bind(() => contractorBankAccountQuasiEditLabeledArrowButton.Enabled, () => Model.EditingFullyEnabled);

            // The conditions make the two blocks mutually exclusive. If requisites are missing and
            // ErrorCount is 0, only the plain block shows; if ErrorCount is 2, only the numbered
            // block shows. When requisites are not missing, neither block shows and the error
            // view's bottom padding becomes visible instead.
            binder.Bind(() => contractorRequisitesErrorBlock.Visibility,
                () => (Model.ShowContractorRequisitesMissed && errorView.ErrorCount == 0).ToVisible());
            binder.Bind(() => contractorRequisitesErrorBlockWithNumbers.Visibility,
                () => (Model.ShowContractorRequisitesMissed && errorView.ErrorCount > 0).ToVisible());
            binder.Bind(() => errorViewBottomPadding.Visibility,
                () => (!Model.ShowContractorRequisitesMissed).ToVisible());

            // Assigned once here rather than bound, so later changes to this model text do not
            // reach the view; only its visibility is bound.
            contractorLabeledQuasiEditLabeledArrowButtonBottomSpecialTextView.Text =
                Model.PaymentIsTowardsBudgetOrganizationErrorText;

            binder.Bind(() => contractorLabeledQuasiEditLabeledArrowButtonBottomSpecialTextView.Visibility, () => Model.ShowPaymentIsTowardsBudgetOrganizationError.ToVisible());

            binder.BindAction(operationTypeQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeOperationType());
            binder.BindAction(ndsQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeNds());
            binder.BindAction(contractorLabeledQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeContractor());
            binder.BindAction(contractorBankAccountQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeContractorBankAccount());

            binder.BindAction(dateLabeledEditText.OnClick(), () => Model.ChangeDate());

            // The save command has no view event, so the subscription lambda adds the binder's
            // action to OnSaveClick; the menu handler then triggers Model.Save through it.
            binder.BindAction(action => OnSaveClick += action, () => Model.Save());

            // Both fill-requisites buttons call the same command, whichever block is visible.
            binder.BindAction(contractorRequisitesErrorFillRequisitesButton1.OnClick(), () => Model.EditContractor());
            binder.BindAction(contractorRequisitesErrorFillRequisitesButton2.OnClick(), () => Model.EditContractor());

            binder.Bind(()=> createdFromDocumentListInfoBlock.Visibility, () => Model.ShowCreatedFromDocumentListInfo.ToVisible());

            // When the error view already lists errors, the requisites message is numbered after
            // them. For example, with ErrorCount 2 the text becomes "3. " followed by
            // ContractorRequisitesError; with 0 it is the bare message.
            binder.Bind(() => contractorRequisitesTextView.Text,
                () => errorView.ErrorCount > 0 ? 
                    String.Format("{0}. {1}", errorView.ErrorCount + 1, EditPlannedPaymentViewModel.ContractorRequisitesError)
                    : EditPlannedPaymentViewModel.ContractorRequisitesError);
            binder.Bind(() => errorView.ShowNumberForOne, () => Model.ShowContractorRequisitesMissed);
            // Several expressions above depend on errorView.ErrorCount, which changes only here,
            // so the handler reapplies those values by hand each time the validation list is
            // published.
            Model.validation.updateErrorList += (List<string> list) =>
            {
                errorView.ShowNumberForOne = Model.ShowContractorRequisitesMissed;
                // Errors must be assigned before the visibility lines below, because they read the
                // ErrorCount this assignment produces.
                errorView.Errors = list;
                // Any validation update hides the created-from-document-list info block.
                Model.ShowCreatedFromDocumentListInfo = false;
                purposeBottomHintSpecialTextView.IsVisible = Model.ShowPurposeBottomHintTextAndroidNoError;
                purposeBottomHintErrorSpecialTextView.IsVisible = Model.ShowPurposeBottomHintTextAndroidWithError;
                contractorRequisitesErrorBlock.Visibility = (Model.ShowContractorRequisitesMissed && errorView.ErrorCount == 0).ToVisible();
                contractorRequisitesErrorBlockWithNumbers.Visibility = (Model.ShowContractorRequisitesMissed && errorView.ErrorCount > 0).ToVisible();
                errorViewBottomPadding.Visibility = (!Model.ShowContractorRequisitesMissed).ToVisible();
                // The view scrolls back to the top only when there is at least one error; an empty
                // list leaves the scroll position unchanged.
                if (list.Any())
                {
                    mainScrollView.ScrollTo(0, 0);
                }
            };
        }

        protected override async void OnResume()
        {
            base.OnResume();

            // Reloading only when the model sets NeedReload avoids refetching contractor data on
            // every resume. After reloading, the binder scatters on the UI thread so the views
            // pick up the new values.
            if (Model.NeedReload)
            {
                Model.ReloadContractorData();
                Binder.ScatterOnUiThread();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the save item is handled here and reported as consumed with true; every other
            // item goes to the base class.
            if(item.ItemId == Resource.Id.Menu_Main_Save)
            {
                OnSaveClick();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Uses the shared main menu layout; FindItem can return null if that menu has no save
            // item, hence the check.
            MenuInflater.Inflate(Resource.Menu.screen_elba_main_menu, menu);
            var saveMenuItem = menu.FindItem(Resource.Id.Menu_Main_Save);
            if (saveMenuItem != null)
            {
                // The title reads "Добавить" (add) for a new planned payment and "Сохранить"
                // (save) when editing an existing one.
                saveMenuItem.SetTitle(Model.IsNewPlannedPayment ? "Добавить" : "Сохранить");
            }
            return true;
        }

        #endregion
    }


}
