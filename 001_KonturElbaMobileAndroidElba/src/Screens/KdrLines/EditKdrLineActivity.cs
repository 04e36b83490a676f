/*
 * Edits or creates one money line through an EditKdrLineViewModel. OnActivityCreate looks up every
 * widget into fields. Bind then ties each widget's text, visibility and enabled state to the model
 * and routes clicks to model methods. Bind dereferences those fields, so it relies on
 * OnActivityCreate having run first. The save menu item and the back button reach the model
 * through the OnSaveClick and OnBackClick events, which Bind subscribes to. Two private bool
 * properties serve as binding targets that switch whole groups of widgets off when the currency is
 * not rubles or the line is integrated.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using Android.Graphics;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines
{
    /// <summary>
    /// Handling Orientation and ScreenSize changes keeps the activity from being recreated on
    /// rotation. AdjustResize shrinks the window when the soft keyboard opens, so the scroll view
    /// can still reach the lower fields.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustResize)]
    [InnerPageStyle]
    public class EditKdrLineActivity : BaseElbaActivity<EditKdrLineViewModel>
    {
        private QuasiEditLabeledArrowButton formOfMoneyQuasiEditLabeledArrowButton;
        private QuasiEditLabeledArrowButton operationTypeQuasiEditLabeledArrowButton;
        private QuasiEditLabeledArrowButton documentTypeQuasiEditLabeledArrowButton;
        private QuasiEditLabeledArrowButton bankAccountQuasiEditLabeledArrowButton;
        private QuasiEditLabeledArrowButton contractorBankAccountQuasiEditLabeledArrowButton;
        private QuasiList connectedDocumentsQuasiList;
        private LabeledDecimalEditText sumDecimalEditText;
        private LabeledDecimalEditText taxSumDecimalEditText;
        private LabeledDecimalEditText taxSumAcquiringDecimalEditText;
        private LabeledEditText numberEditText;
        private LabeledEditText descriptionEditText;
        private LabeledEditText dateLabeledEditText;
        private QuasiEditLabeledArrowButton contractorLabeledEditText;
        private ErrorView errorView;
        private View connectedDocumentsBlock;
        private View remainderForRelatingBlock;
        private TextView remainderForRelatingTextView;
        private LabeledEditText appendixLabeledEditText;
        private QuasiEditLabeledArrowButton taxSchemeQuasiEditLabeledArrowButton;
        private View nonRubCurrencyApologyView;
        private LabeledEditText employeeLabeledEditText;
        private View addBankAccountButton;
        private QuasiEditLabeledArrowButton taxTypeQuasiEditLabeledArrowButton;
        private QuasiEditLabeledArrowButton contributionSubtypeQuasiEditLabeledArrowButton;
        private QuasiEditLabeledArrowButton penaltyTypeQuasiEditLabeledArrowButton;
        private NestedScrollView mainScrollView;
        private View deleteAndCopyBlock;
        private Button deleteButton;
        private View relateBlock;
        private Button editRelationButton;
        private Button relateButton;
        /// <summary>
        /// This is the backing value for DisableIfIsIntegratedOrNonRubCurrency. The setter also
        /// pushes the value into the widgets.
        /// </summary>
        private bool disableIfIsIntegratedOrNonRubCurrency;
        private Button copyButton;
        private QuasiEditLabeledArrowButton contributionYearItemEditLabeledArrowButton;
        private View contractorIsWithoutClosingDocumentsBlock;
        private CheckBox withoutClosingDocumentsCheckBox;
        /// <summary>
        /// This is the backing value for DisableIfNonRubCurrency. OnCreateOptionsMenu reads it so
        /// that a menu created after binding starts in the right enabled state.
        /// </summary>
        private bool disableIfNonRubCurrency;
        /// <summary>
        /// The binder passed to Bind is kept so that OnResume can call ValidateAll.
        /// </summary>
        private ModelBinder binder;
        /// <summary>
        /// It stays null until OnCreateOptionsMenu runs, which is why the DisableIfNonRubCurrency
        /// setter uses ?. on it.
        /// </summary>
        private IMenuItem saveMenu;
        /// <summary>
        /// Both events start with an empty delegate, so OnOptionsItemSelected and OnBackPressed can
        /// invoke them before anything subscribes without a NullReferenceException.
        /// </summary>
        public event Action OnSaveClick = delegate { };
        public event Action OnBackClick = delegate { };

        protected override int GetLayoutId()
        {
            return Resource.Layout.edit_kdr_line;
        }

        protected override void OnActivityCreate()
        {
            mainScrollView = FindViewById<NestedScrollView>(Resource.Id.main_scrollview);
            penaltyTypeQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.pentaly_type);
            addBankAccountButton = FindViewById(Resource.Id.add_bank_account_button);
            contributionSubtypeQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.contribution_subdocument_type);
            taxTypeQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.tax_type);
            taxSchemeQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.tax_schema_type);
            employeeLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.employee_name);
            appendixLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.contract_description);
            nonRubCurrencyApologyView = FindViewById(Resource.Id.non_rub_currency_apology_view);

            formOfMoneyQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.form_of_money);
            operationTypeQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(
                Resource.Id.operation_type);
            documentTypeQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(
                Resource.Id.document_type);
            contributionYearItemEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(
                Resource.Id.contribution_year_item);
            sumDecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.sum);
            taxSumDecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.tax_sum_value);
            taxSumAcquiringDecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.tax_acquiring_sum_value);
            numberEditText = FindViewById<LabeledEditText>(Resource.Id.number);
            descriptionEditText = FindViewById<LabeledEditText>(Resource.Id.description);
            dateLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.date);
            contractorLabeledEditText = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.contractor);
            errorView = FindViewById<ErrorView>(Resource.Id.error);
            connectedDocumentsBlock = FindViewById(Resource.Id.connected_documents_block);
            remainderForRelatingBlock = FindViewById(Resource.Id.remainder_for_relating_block);
            remainderForRelatingTextView = FindViewById<TextView>(Resource.Id.remainder_for_relating_text_view);
            connectedDocumentsQuasiList = FindViewById<QuasiList>(Resource.Id.connected_documents);
            // The adapter is set here, before Bind assigns Items, so the connected documents are
            // rendered as rows by ConnectedDocumentsQuasiListAdapter using this activity's
            // LayoutInflater.
            connectedDocumentsQuasiList.Adapter = new ConnectedDocumentsQuasiListAdapter(LayoutInflater);
            bankAccountQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.bank_account);
            contractorBankAccountQuasiEditLabeledArrowButton =
                FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.contractor_bank_account);
            deleteAndCopyBlock = FindViewById(Resource.Id.delete_copy_block);
            relateBlock = FindViewById(Resource.Id.relate_block);
            deleteButton = FindViewById<Button>(Resource.Id.delete_button);
            editRelationButton = FindViewById<Button>(Resource.Id.edit_relation_button);
            relateButton = FindViewById<Button>(Resource.Id.relate_button);
            copyButton = FindViewById<Button>(Resource.Id.copy_button);
            contractorIsWithoutClosingDocumentsBlock = FindViewById(Resource.Id.contractor_is_without_closing_documents);
            withoutClosingDocumentsCheckBox = FindViewById<CheckBox>(Resource.Id.checkbox_without_closing_documents);
        }

        /// <summary>
        /// Each Bind call pairs a widget property with a model expression. Each BindAction call
        /// pairs a widget event with a model method, so taps and focus changes always go through
        /// the view model.
        /// </summary>
        public override void Bind(ModelBinder binder)
        {
            this.binder = binder;
            // Subtitle is copied once and not bound, so a later change to Model.Subtitle does not
            // reach the title bar.
            Subtitle = Model.Subtitle;

            binder.Bind(() => formOfMoneyQuasiEditLabeledArrowButton.Text, () => Model.FormOfMoneyCaption);
            binder.BindAction(formOfMoneyQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeFormOfMoney());
            binder.Bind(() => operationTypeQuasiEditLabeledArrowButton.Text, () => Model.OperationTypeName);
            binder.Bind(() => operationTypeQuasiEditLabeledArrowButton.Enabled, () => Model.OperationTypeEnabled);
            binder.BindAction(operationTypeQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeOperationType());
            binder.Bind(() => documentTypeQuasiEditLabeledArrowButton.Text, () => Model.DocumentTypeName);
            binder.BindAction(documentTypeQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeDocumentType());

            // Both sum fields get their hint and value from the model. The tax sum shows only
            // while ShowTaxSum is true, and the acquiring fee field shows only while IsAcquiring
            // is true.
            binder.Bind(() => sumDecimalEditText.Hint, () => Model.SumEditHint);
            binder.Bind(() => sumDecimalEditText.Sum, () => Model.Sum);
            binder.Bind(() => taxSumDecimalEditText.Hint, () => Model.TaxSumEditHint);
            binder.Bind(() => taxSumDecimalEditText.Sum, () => Model.TaxSum);
            binder.Bind(() => taxSumDecimalEditText.Visibility, () => Model.ShowTaxSum.ToVisible());
            binder.Bind(() => taxSumAcquiringDecimalEditText.Hint, () => Model.AcquiringHintText);
            binder.Bind(() => taxSumAcquiringDecimalEditText.Sum, () => Model.FeeSum);
            binder.Bind(() => taxSumAcquiringDecimalEditText.Visibility, () => Model.IsAcquiring.ToVisible());

            binder.Bind(() => dateLabeledEditText.Hint, () => Model.DateHint);
            // The date text is derived from KdrLine.Date through FormatDayMonthYear. A tap calls
            // Model.ChangeDate instead of editing the text in place.
            binder.Bind(() => dateLabeledEditText.Text, () => Model.KdrLine.Date.FormatDayMonthYear());
            binder.BindAction(dateLabeledEditText.OnClick(), () => Model.ChangeDate());
            binder.Bind(() => numberEditText.Text, () => Model.KdrLine.DocumentNumber);
            // The number and the description notify the model only when they lose focus, not on
            // each keystroke.
            binder.BindAction(numberEditText.OnAfterLostFocus(), () => Model.NumberLostFocus());
            binder.Bind(() => descriptionEditText.Text, () => Model.KdrLine.Description);
            binder.BindAction(descriptionEditText.OnAfterLostFocus(), () => Model.CommentLostFocus());
            binder.Bind(() => appendixLabeledEditText.Text, () => Model.KdrLine.Appendix);
            binder.Bind(() => appendixLabeledEditText.Visibility, () => Model.ShowAppendixText.ToVisible());

            binder.Bind(() => contractorLabeledEditText.Text, () => Model.ContractorName);
            binder.Bind(() => contractorLabeledEditText.Visibility, () => Model.ShowContractor.ToVisible());
            binder.BindAction(contractorLabeledEditText.OnClick(), () => Model.ChangeContractor());
            binder.Bind(() => contractorBankAccountQuasiEditLabeledArrowButton.Text, () => Model.ContractorBankAccountTitle);
            binder.Bind(() => contractorBankAccountQuasiEditLabeledArrowButton.Visibility, () => Model.ShowContractorBankAccounts.ToVisible());
            binder.BindAction(contractorBankAccountQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeContractorBankAccount());
            // The employee field shows KdrLine.OtherTypeContractorName, and its hint comes from
            // Model.employeeInputName. It is visible only while ShowEmployee is true.
            binder.Bind(() => employeeLabeledEditText.Hint, () => Model.employeeInputName);
            binder.Bind(() => employeeLabeledEditText.Text, () => Model.KdrLine.OtherTypeContractorName);
            binder.Bind(() => employeeLabeledEditText.Visibility, () => Model.ShowEmployee.ToVisible());
            binder.Bind(() => contractorIsWithoutClosingDocumentsBlock.Visibility, () => Model.ShowContractorIsWithoutClosingDocumentsBlock.ToVisible());
            // The checkbox state is bound to ContractorWithoutClosingDocuments. No click action is
            // bound for it here, and its whole block is hidden unless
            // ShowContractorIsWithoutClosingDocumentsBlock is true.
            binder.Bind(() => withoutClosingDocumentsCheckBox.Checked, () => Model.ContractorWithoutClosingDocuments);

            binder.Bind(() => bankAccountQuasiEditLabeledArrowButton.Text, () => Model.BankAccountTitle);
            binder.Bind(() => bankAccountQuasiEditLabeledArrowButton.Visibility, () => Model.ShowBankAccounts.ToVisible());
            binder.BindAction(bankAccountQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeBankAccount());
            // The add-bank-account button has its own visibility flag, separate from the bank
            // account selector above it.
            binder.Bind(() => addBankAccountButton.Visibility, () => Model.ShowAddBankAccountButton.ToVisible());
            binder.BindAction(addBankAccountButton.OnClick(), () => Model.AddBankAccount());

            // Every tax-related selector below has its own Show flag. The contribution subtype and
            // the contribution year also have Enabled bindings, so they can be visible yet locked.
            binder.Bind(() => taxSchemeQuasiEditLabeledArrowButton.Text, () => Model.TaxSchemeTitle);
            binder.Bind(() => taxSchemeQuasiEditLabeledArrowButton.Visibility, () => Model.ShowTaxSchemeSelector.ToVisible());
            binder.BindAction(taxSchemeQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeTaxScheme());
            binder.Bind(() => taxTypeQuasiEditLabeledArrowButton.Text, () => Model.TaxTypeName);
            binder.Bind(() => taxTypeQuasiEditLabeledArrowButton.Visibility, () => Model.ShowTaxTypeSelector.ToVisible());
            binder.BindAction(taxTypeQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeTaxType());
            binder.Bind(() => contributionSubtypeQuasiEditLabeledArrowButton.Text, () => Model.ContributionSubtypeName);
            binder.Bind(() => contributionSubtypeQuasiEditLabeledArrowButton.Visibility, () => Model.ShowContributionSubtypeSelector.ToVisible());
            binder.Bind(() => contributionSubtypeQuasiEditLabeledArrowButton.Enabled, () => Model.ContributionSubtypeEnabled);
            binder.BindAction(contributionSubtypeQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeContributionSubtype());
            binder.Bind(() => contributionYearItemEditLabeledArrowButton.Text, () => Model.ContributionYearTitle);
            binder.Bind(() => contributionYearItemEditLabeledArrowButton.Visibility, () => Model.ShowContributionYearSelector.ToVisible());
            binder.Bind(() => contributionYearItemEditLabeledArrowButton.Enabled, () => Model.ContributionYearEnabled);
            binder.BindAction(contributionYearItemEditLabeledArrowButton.OnClick(), () => Model.ChangeContributionYearSelector());
            binder.Bind(() => penaltyTypeQuasiEditLabeledArrowButton.Text, () => Model.PenaltyTypeName);
            binder.Bind(() => penaltyTypeQuasiEditLabeledArrowButton.Visibility, () => Model.ShowPenaltyTypeSelector.ToVisible());
            binder.BindAction(penaltyTypeQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangePenaltyTypeButtonSubtype());

            // The apology view and the two disabling properties are driven from the same model
            // flags. For example, IsIntegrated true with FormNonRubCurrency false disables only
            // the sum, form of money, date and bank account, while the save item stays enabled.
            // With FormNonRubCurrency true, both groups and the save item are disabled.
            binder.Bind(() => nonRubCurrencyApologyView.Visibility, () => Model.FormNonRubCurrency.ToVisible());
            binder.Bind(() => DisableIfNonRubCurrency, () => Model.FormNonRubCurrency);
            binder.Bind(() => DisableIfIsIntegratedOrNonRubCurrency, () => Model.IsIntegrated || Model.FormNonRubCurrency);

            // Linked documents open on a tap; linking is offered while the sum is not all linked.
            binder.Bind(() => connectedDocumentsBlock.Visibility, () => Model.ShowConnectedDocuments.ToVisible());
            binder.Bind(() => connectedDocumentsQuasiList.Items, () => Model.ConnectedDocuments);
            // The QuasiList reports the clicked item as an object, which is cast to
            // ConnectedDocument before it is passed to GoToDocument.
            binder.BindAction<object>(action => connectedDocumentsQuasiList.OnItemClick += action, data => Model.GoToDocument((ConnectedDocument)data));
            binder.Bind(() => remainderForRelatingBlock.Visibility, () => Model.ShowRemainderMoney.ToVisible());
            binder.Bind(() => remainderForRelatingTextView.Text, () => Model.RemainderMoneyForRelating.FormatMoneyWithCopecksAndSpaces(false));
            // Inside relateBlock, exactly one of the two buttons is visible, depending on
            // ShowConnectedDocuments. Both of them call GoToRelatedDocs.
            binder.Bind(() => relateBlock.Visibility, () => Model.IsCanRelating.ToVisible());
            binder.Bind(() => relateButton.Visibility, () => (!Model.ShowConnectedDocuments).ToVisible());
            binder.Bind(() => editRelationButton.Visibility, () => Model.ShowConnectedDocuments.ToVisible());
            binder.BindAction(relateButton.OnClick(), () => Model.GoToRelatedDocs());
            binder.BindAction(editRelationButton.OnClick(), () => Model.GoToRelatedDocs());

            binder.Bind(() => deleteAndCopyBlock.Visibility, () => Model.CanDeleteOrCopy.ToVisible());
            binder.Bind(() => deleteButton.Text, () => Model.DeleteButtonTitle);
            binder.Bind(() => copyButton.Text, () => Model.CopyButtonTitle);
            binder.BindAction(deleteButton.OnClick(), () => Model.Delete());
            binder.BindAction(copyButton.OnClick(), () => Model.Copy());

            // The events raised by the options menu and the back press are handed to the model.
            // Save and the unsaved-changes alert therefore go through the model, not through the
            // activity.
            binder.BindAction(action => OnSaveClick += action, () => Model.Save());
            binder.BindAction(action => OnBackClick += action, () => Model.ShowAlertAboutUnsavedChanges());

            // Each new list from validation replaces the errors shown in errorView.
            Model.validation.updateErrorList += list =>
            {
                errorView.Errors = list;
                // The error list sits at the top of the form, so the form scrolls up to it.
                if (list.Any())
                    mainScrollView.ScrollTo(0, 0);
            };
        }

        /// <summary>
        /// If errors are already on screen when the activity resumes, the whole form is validated
        /// again so the list matches the current values. With no errors shown, nothing is
        /// validated.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (errorView.Errors.Any())
                binder.ValidateAll();
        }

        /// <summary>
        /// Setting this to true disables 12 widgets (the contractor, employee, description, number,
        /// document type, appendix, tax sum, tax scheme, tax type, penalty type, contractor bank
        /// account and add-bank-account) and also the save menu item once it exists.
        /// </summary>
        private bool DisableIfNonRubCurrency
        {
            get => disableIfNonRubCurrency;
            set
            {
                disableIfNonRubCurrency = value;
                contractorBankAccountQuasiEditLabeledArrowButton.Enabled = !value;
                appendixLabeledEditText.Enabled = !value;
                taxSumDecimalEditText.Enabled = !value;
                contractorLabeledEditText.Enabled = !value;
                employeeLabeledEditText.Enabled = !value;
                taxSchemeQuasiEditLabeledArrowButton.Enabled = !value;
                taxTypeQuasiEditLabeledArrowButton.Enabled = !value;
                addBankAccountButton.Enabled = !value;
                penaltyTypeQuasiEditLabeledArrowButton.Enabled = !value;
                descriptionEditText.Enabled = !value;
                documentTypeQuasiEditLabeledArrowButton.Enabled = !value;
                numberEditText.Enabled = !value;

                saveMenu?.SetEnabled(!value);
            }
        }

        /// <summary>
        /// Setting this to true disables the sum, the form of money, the date and the bank account
        /// selector. These are fields that must stay fixed for integrated lines as well as for
        /// non-ruble ones.
        /// </summary>
        private bool DisableIfIsIntegratedOrNonRubCurrency
        {
            get => disableIfIsIntegratedOrNonRubCurrency;
            set
            {
                disableIfIsIntegratedOrNonRubCurrency = value;
                sumDecimalEditText.Enabled = !value;
                formOfMoneyQuasiEditLabeledArrowButton.Enabled = !value;
                dateLabeledEditText.Enabled = !value;
                bankAccountQuasiEditLabeledArrowButton.Enabled = !value;
            }
        }

        /// <summary>
        /// The title is "Добавить" ("Add") for a new item and "Сохранить" ("Save") otherwise. The
        /// enabled state is read from DisableIfNonRubCurrency here, because the binding may have
        /// set that flag before the menu existed.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.save_menu, menu);
            saveMenu = menu.FindItem(Resource.Id.menu_save);
            saveMenu.SetTitle(Model.IsNewItem ? "Добавить" : "Сохранить");
            saveMenu?.SetEnabled(!DisableIfNonRubCurrency);
            return true;
        }

        /// <summary>
        /// Only the save item is handled here, by raising OnSaveClick. Any other item falls through
        /// to the base handling.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_save)
            {
                OnSaveClick();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// base.OnBackPressed is not called, so pressing back does not close the activity here. It
        /// only raises OnBackClick, which Bind routes to the model's unsaved-changes alert.
        /// </summary>
        public override void OnBackPressed()
        {
            OnBackClick();
        }
    }
}
