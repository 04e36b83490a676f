/*
 * Shows one document for editing and keeps every widget in step with the EditDocumentViewModel
 * through a ModelBinder. OnActivityCreate finds the views and builds three adapters: draggable
 * items, editable template fields and attached images. Bind then ties each widget's text,
 * visibility or checked state to a model property and each click to a model method, and keeps the
 * binder for OnResume. The save menu item and the back key only raise OnSaveClick and OnBackClick,
 * so both do nothing until Bind has added their handlers. OnResume reloads model data after a
 * return from another screen and pushes it back to the views, and validation errors fill errorView
 * and scroll the page up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents.Adapters;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    /// <summary>
    /// The document editor: number, date, contractor and accounts, items with their editor, deadline,
    /// template fields and attached images. Custom placeholder values live in their adapter and reach the
    /// model just before saving.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustResize)]
    [InnerPageStyle]
    public class EditDocumentActivity : BaseElbaActivity<EditDocumentViewModel>
    {
        private NestedScrollView mainScrollView;
        private ErrorView errorView;
        private View warningsBlock;
        private View missingRequisitesBlock;
        private TextView missingRequisitesTextView;
        private Button fillRequisitesButton;
        private TextView recognitionErrorsTextView;
        private TextView recognitionSuccessTextView;
        private TextView missingRequisitesForManagerTextView;
        private View simpleRequisitesWarningBlock;
        private Button simpleRequisitesWarningButton;
        private View simpleRequisitesErrorBlock;
        private Button simpleRequisitesErrorButton;
        private QuasiEditLabeledArrowButton simplifiedStatusButton;
        private QuasiEditLabeledArrowButton templateButton;
        private LabeledEditText numberEditText;
        private LabeledEditText dateEditText;
        private QuasiEditLabeledArrowButton contractorButton;
        private View contractorRequisitesErrorBlock;
        private TextView contractorRequisitesErrorTextView;
        private Button contractorRequisitesErrorButton;
        private QuasiEditLabeledArrowButton contractorBankAccountButton;
        private LabeledEditText stateContractIdentifierEditText;
        private SwitchCompat useConsigneeSwitch;
        private View consigneeBlock;
        private QuasiEditLabeledArrowButton consigneeButton;
        private QuasiEditLabeledArrowButton consigneeBankAccountButton;
        private QuasiEditLabeledArrowButton bankAccountButton;
        private View itemsBlock;
        private View ndsBlock;
        private SwitchCompat withNdsSwitch;
        private SwitchCompat priceWithNdsSwitch;
        private SwitchCompat withRnptSwitch;
        private RecyclerView itemsRecyclerView;
        private FactureDragAndDropListAdapter itemsAdapter;
        private Button addItemButton;
        private View sumBlock;
        private MoneyLabeledTextView sumTextView;
        private MoneyLabeledTextView sumRecognitionTextView;
        private QuasiList customPlaceholdersQuasiList;
        private CustomPlaceholdersEditQuasiListAdapter customPlaceholdersAdapter;
        private View deadlineBlock;
        private SwitchCompat deadlineSwitch;
        private QuasiEditLabeledArrowButton deadlineButton;
        private SpecialTextView deadlineInformationTextView;
        private LabeledEditText commentEditText;
        private LabeledEditText reasonDateEditText;
        private QuasiList imagesQuasiList;
        private StreamToSquareImageViewQuasiListAdapter imagesAdapter;
        private Button attachImageButton;
        private Button deleteButton;
        /// <summary>
        /// Kept from Bind because OnResume calls ScatterOnUiThread and ValidateAll on it, so Bind
        /// must have run before OnResume reaches those calls.
        /// </summary>
        private ModelBinder binder;
        /// <summary>
        /// Backing field of CustomPlaceholders; it stays null until the binder first sets the
        /// property.
        /// </summary>
        private string[] customPlaceholderNames;
        /// <summary>
        /// Backing field of AttachedImages; being null before the first assignment is what makes
        /// that first assignment always build the list.
        /// </summary>
        private ServerFileStream[] attachedImages;

        /// <summary>
        /// Starts as an empty delegate, so a save tap before Bind does nothing instead of throwing;
        /// Bind adds the handler that really saves.
        /// </summary>
        public event Action OnSaveClick = delegate { };
        /// <summary>
        /// Starts empty like OnSaveClick; because OnBackPressed never calls the base method, the
        /// back key does only what this event's handlers do, which is nothing until Bind.
        /// </summary>
        public event Action OnBackClick = delegate { };

        protected override int GetLayoutId()
        {
            // Every id looked up in OnActivityCreate must exist in this layout, otherwise
            // FindViewById returns null and Bind fails on that field.
            return Resource.Layout.activity_edit_document;
        }

        protected override void OnActivityCreate()
        {
            // Each view is looked up once and kept in a field; Bind only wires these fields, so it
            // has to run after this method.
            mainScrollView = FindViewById<NestedScrollView>(Resource.Id.edit_document_scroll_view);
            errorView = FindViewById<ErrorView>(Resource.Id.edit_document_error);
            warningsBlock = FindViewById(Resource.Id.edit_document_warnings_block);
            missingRequisitesBlock = FindViewById(Resource.Id.edit_document_missing_requisites_block);
            missingRequisitesTextView = FindViewById<TextView>(Resource.Id.edit_document_missing_requisites_text);
            fillRequisitesButton = FindViewById<Button>(Resource.Id.edit_document_fill_requisites_button);
            recognitionErrorsTextView = FindViewById<TextView>(Resource.Id.edit_document_recognition_errors_text);
            recognitionSuccessTextView = FindViewById<TextView>(Resource.Id.edit_document_recognition_success_text);
            missingRequisitesForManagerTextView = FindViewById<TextView>(Resource.Id.edit_document_missing_requisites_for_manager_text);
            simpleRequisitesWarningBlock = FindViewById(Resource.Id.edit_document_simple_requisites_warning_block);
            simpleRequisitesWarningButton = FindViewById<Button>(Resource.Id.edit_document_simple_requisites_warning_button);
            simpleRequisitesErrorBlock = FindViewById(Resource.Id.edit_document_simple_requisites_error_block);
            simpleRequisitesErrorButton = FindViewById<Button>(Resource.Id.edit_document_simple_requisites_error_button);
            simplifiedStatusButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.edit_document_simplified_status);
            templateButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.edit_document_template);
            numberEditText = FindViewById<LabeledEditText>(Resource.Id.edit_document_number);
            dateEditText = FindViewById<LabeledEditText>(Resource.Id.edit_document_date);
            contractorButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.edit_document_contractor);
            contractorRequisitesErrorBlock = FindViewById(Resource.Id.edit_document_contractor_requisites_error_block);
            contractorRequisitesErrorTextView = FindViewById<TextView>(Resource.Id.edit_document_contractor_requisites_error_text);
            contractorRequisitesErrorButton = FindViewById<Button>(Resource.Id.edit_document_contractor_requisites_error_button);
            contractorBankAccountButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.edit_document_contractor_bank_account);
            stateContractIdentifierEditText = FindViewById<LabeledEditText>(Resource.Id.edit_document_state_contract_identifier);
            useConsigneeSwitch = FindViewById<SwitchCompat>(Resource.Id.edit_document_use_consignee);
            consigneeBlock = FindViewById(Resource.Id.edit_document_consignee_block);
            consigneeButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.edit_document_consignee);
            consigneeBankAccountButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.edit_document_consignee_bank_account);
            bankAccountButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.edit_document_bank_account);
            itemsBlock = FindViewById(Resource.Id.edit_document_items_block);
            ndsBlock = FindViewById(Resource.Id.edit_document_nds_block);
            withNdsSwitch = FindViewById<SwitchCompat>(Resource.Id.edit_document_with_nds);
            priceWithNdsSwitch = FindViewById<SwitchCompat>(Resource.Id.edit_document_price_with_nds);
            withRnptSwitch = FindViewById<SwitchCompat>(Resource.Id.edit_document_with_rnpt);
            addItemButton = FindViewById<Button>(Resource.Id.edit_document_add_item_button);
            sumBlock = FindViewById(Resource.Id.edit_document_sum_block);
            sumTextView = FindViewById<MoneyLabeledTextView>(Resource.Id.edit_document_sum);
            sumRecognitionTextView = FindViewById<MoneyLabeledTextView>(Resource.Id.edit_document_sum_recognition);
            deadlineBlock = FindViewById(Resource.Id.edit_document_deadline_block);
            deadlineSwitch = FindViewById<SwitchCompat>(Resource.Id.edit_document_deadline_switch);
            deadlineButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.edit_document_deadline);
            deadlineInformationTextView = FindViewById<SpecialTextView>(Resource.Id.edit_document_deadline_information);
            commentEditText = FindViewById<LabeledEditText>(Resource.Id.edit_document_comment);
            reasonDateEditText = FindViewById<LabeledEditText>(Resource.Id.edit_document_reason_date);
            attachImageButton = FindViewById<Button>(Resource.Id.edit_document_attach_image_button);
            deleteButton = FindViewById<Button>(Resource.Id.edit_document_delete_button);

            // The items are reordered by dragging their handle; the adapter keeps each item's Position.
            itemsRecyclerView = FindViewById<RecyclerView>(Resource.Id.edit_document_items);
            itemsRecyclerView.SetLayoutManager(new NonScrollableLinearLayoutManager(this));
            // Starts with no items; the real list arrives later through the Items property, which
            // the binder sets.
            itemsAdapter = new FactureDragAndDropListAdapter(this, new DocumentFactureListItem[0]);
            // One touch helper serves both sides: it is attached to the list and also given to the
            // adapter, so drags the adapter starts and moves the callback reports act on the same
            // adapter instance.
            var touchHelper = new ItemTouchHelper(new DragAndDropTouchHelperCallback(itemsAdapter));
            touchHelper.AttachToRecyclerView(itemsRecyclerView);
            itemsAdapter.SetDragListener(touchHelper);
            // The adapter is set only after the touch helper is wired to it.
            itemsRecyclerView.SetAdapter(itemsAdapter);

            customPlaceholdersQuasiList = FindViewById<QuasiList>(Resource.Id.edit_document_custom_placeholders);
            // Rows here hold editable fields, so taps are not turned into item clicks.
            customPlaceholdersQuasiList.ItemsClickable = false;
            // The adapter keeps what is typed into the rows; the save handler in Bind reads it
            // back with GetValues.
            customPlaceholdersAdapter = new CustomPlaceholdersEditQuasiListAdapter(LayoutInflater);
            customPlaceholdersQuasiList.Adapter = customPlaceholdersAdapter;

            imagesQuasiList = FindViewById<QuasiList>(Resource.Id.edit_document_images);
            // This adapter gets the streams through SetServerFileStreams, while the list itself
            // gets only the file ids as items (see AttachedImages).
            imagesAdapter = new StreamToSquareImageViewQuasiListAdapter(this);
            imagesQuasiList.Adapter = imagesAdapter;
        }

        public override void Bind(ModelBinder binder)
        {
            // Stored for OnResume, which later rescatters model values and revalidates through it.
            this.binder = binder;

            // Each Bind pairs a view target with a model source, and ToVisible turns the model's
            // flag into the view's visibility.
            binder.Bind(() => warningsBlock.Visibility, () => Model.ShowWarningsBlock.ToVisible());
            binder.Bind(() => missingRequisitesBlock.Visibility, () => Model.ShowMissingRequisites.ToVisible());
            // The number prefix comes from the model's flag: with ShowMissingRequisitesNumber true
            // and a text of "bank account", the view shows "1. bank account"; with the flag false
            // it shows "bank account" unchanged.
            binder.Bind(() => missingRequisitesTextView.Text, () => Model.ShowMissingRequisitesNumber ? "1. " + Model.MissingRequisitesText : Model.MissingRequisitesText);
            // BindAction takes the event a view raises and the model method that answers it.
            binder.BindAction(fillRequisitesButton.OnClick(), () => Model.GoToFillRequisites());
            binder.Bind(() => recognitionErrorsTextView.Text, () => Model.RecognitionErrorsText);
            binder.Bind(() => recognitionErrorsTextView.Visibility, () => Model.ShowRecognitionErrors.ToVisible());
            binder.Bind(() => recognitionSuccessTextView.Visibility, () => Model.ShowRecognitionSuccess.ToVisible());
            binder.Bind(() => missingRequisitesForManagerTextView.Text, () => Model.MissingRequisitesForManager);
            binder.Bind(() => missingRequisitesForManagerTextView.Visibility, () => Model.ShowMissingRequisitesForManager.ToVisible());

            // The simplified document (УПД) asks for requisites on the web and has a status of its own.
            binder.Bind(() => simpleRequisitesWarningBlock.Visibility, () => Model.ShowSimpleDocumentsRequisitesWarning.ToVisible());
            binder.BindAction(simpleRequisitesWarningButton.OnClick(), () => Model.ChangeRequisitesForSimplifiedDocument());
            binder.Bind(() => simpleRequisitesErrorBlock.Visibility, () => Model.ShowSimpleDocumentsRequisitesError.ToVisible());
            // The warning block and the error block send their buttons to the same model method;
            // only which block is visible differs.
            binder.BindAction(simpleRequisitesErrorButton.OnClick(), () => Model.ChangeRequisitesForSimplifiedDocument());
            binder.Bind(() => simplifiedStatusButton.Text, () => Model.SimplifiedDocumentStatusText);
            binder.Bind(() => simplifiedStatusButton.Visibility, () => Model.ShowSimplifiedDocumentStatus.ToVisible());
            binder.BindAction(simplifiedStatusButton.OnClick(), () => Model.ChangeSimplifiedDocumentStatus());
            // Read straight from Model.Document, not from a property of the view model.
            binder.Bind(() => stateContractIdentifierEditText.Text, () => Model.Document.StateContractIdentifier);
            binder.Bind(() => stateContractIdentifierEditText.Visibility, () => Model.ShowStateContractIdentifier.ToVisible());

            binder.Bind(() => templateButton.Text, () => Model.TemplateTitle);
            binder.Bind(() => templateButton.Visibility, () => Model.ShowTemplatesSelector.ToVisible());
            binder.BindAction(templateButton.OnClick(), () => Model.ChangeTemplate());

            binder.Bind(() => numberEditText.Text, () => Model.Number);
            binder.Bind(() => numberEditText.WarningText, () => Model.NumberWarningText);
            // The model reacts once the field loses focus rather than on every keystroke.
            binder.BindAction(numberEditText.OnAfterLostFocus(), () => Model.NumberLostFocus());
            binder.Bind(() => dateEditText.Text, () => Model.Date);
            binder.Bind(() => dateEditText.WarningText, () => Model.DateWarningText);
            binder.BindAction(dateEditText.OnClick(), () => Model.ChangeDate());

            // The field's label comes from the model, not from the layout, so it can differ
            // between documents.
            binder.Bind(() => contractorButton.Hint, () => Model.ContractorTitle);
            binder.Bind(() => contractorButton.Text, () => Model.ContractorName);
            binder.Bind(() => contractorButton.WarningText, () => Model.ContractorWarningText);
            binder.BindAction(contractorButton.OnClick(), () => Model.ChangeContractor());
            binder.Bind(() => contractorRequisitesErrorBlock.Visibility, () => Model.ShowSimpleDocumentsContractorRequisitesError.ToVisible());
            binder.Bind(() => contractorRequisitesErrorTextView.Text, () => Model.SimpleDocumentsContractorRequisitesErrorText);
            binder.BindAction(contractorRequisitesErrorButton.OnClick(), () => Model.EditContractorForSimpleDocument());
            binder.Bind(() => contractorBankAccountButton.Text, () => Model.ContractorBankAccountTitle);
            binder.Bind(() => contractorBankAccountButton.Visibility, () => Model.ShowContractorBankAccounts.ToVisible());
            binder.BindAction(contractorBankAccountButton.OnClick(), () => Model.ChangeContractorBankAccount());

            binder.Bind(() => useConsigneeSwitch.Visibility, () => Model.ShowConsigneeSwitchBox.ToVisible());
            binder.Bind(() => useConsigneeSwitch.Checked, () => Model.UseConsignee);
            // Both conditions are needed: with ShowConsigneeSwitchBox false and UseConsignee still
            // true, the block stays hidden, so a hidden switch cannot leave its block on screen.
            binder.Bind(() => consigneeBlock.Visibility, () => (Model.ShowConsigneeSwitchBox && Model.UseConsignee).ToVisible());
            binder.Bind(() => consigneeButton.Text, () => Model.ConsigneeName);
            binder.BindAction(consigneeButton.OnClick(), () => Model.ChangeConsignee());
            binder.Bind(() => consigneeBankAccountButton.Text, () => Model.ConsigneeBankAccountTitle);
            binder.Bind(() => consigneeBankAccountButton.Visibility, () => Model.ShowConsigneeBankAccount.ToVisible());
            binder.BindAction(consigneeBankAccountButton.OnClick(), () => Model.ChangeConsigneeBankAccount());

            binder.Bind(() => bankAccountButton.Text, () => Model.BankAccountTitle);
            binder.Bind(() => bankAccountButton.Visibility, () => Model.ShowBankAccounts.ToVisible());
            binder.BindAction(bankAccountButton.OnClick(), () => Model.ChangeBankAccount());

            // Items: a tap opens the item editor, the add button opens it for a new item.
            binder.Bind(() => itemsBlock.Visibility, () => Model.ShowDocumentItems.ToVisible());
            binder.Bind(() => ndsBlock.Visibility, () => Model.ShowNdsBlock.ToVisible());
            binder.Bind(() => withNdsSwitch.Text, () => Model.WithNdsName);
            binder.Bind(() => withNdsSwitch.Visibility, () => Model.ShowNdsSwitch.ToVisible());
            binder.Bind(() => withNdsSwitch.Checked, () => Model.IsDocumentWithNds);
            // Shown only while the document is with NDS, so turning withNds off hides the price
            // switch as well.
            binder.Bind(() => priceWithNdsSwitch.Visibility, () => Model.IsDocumentWithNds.ToVisible());
            binder.Bind(() => priceWithNdsSwitch.Checked, () => Model.IsPriceWithNds);
            binder.Bind(() => withRnptSwitch.Text, () => Model.WithRnptTitle);
            binder.Bind(() => withRnptSwitch.Visibility, () => Model.ShowWithRnpt.ToVisible());
            binder.Bind(() => withRnptSwitch.Checked, () => Model.WithRnpt);
            // The getter returns the adapter's own list, so reads through Items see the order left
            // by any dragging.
            binder.Bind(() => Items, () => Model.DocumentItemsList);
            // The adapter's OnClick is assigned, not added to, so binding again would replace the
            // handler; the model gets the DocumentItem wrapped by the tapped row.
            binder.BindAction<DocumentFactureListItem>(action => itemsAdapter.OnClick = action, item => Model.EditDocumentItem(item.DocumentItem));
            binder.BindAction(addItemButton.OnClick(), () => Model.EditDocumentItem(null));
            binder.Bind(() => sumBlock.Visibility, () => Model.ShowSumBlock.ToVisible());
            binder.Bind(() => sumTextView.Sum, () => Model.Sum);
            // The recognized sum sits next to the computed one and appears only when the model
            // reports a sum recognition error.
            binder.Bind(() => sumRecognitionTextView.Sum, () => Model.SumRecognitionValue);
            binder.Bind(() => sumRecognitionTextView.Visibility, () => Model.ShowSumRecognitionError.ToVisible());

            binder.Bind(() => customPlaceholdersQuasiList.Visibility, () => Model.ShowCustomPlaceholders.ToVisible());
            // Setting CustomPlaceholders also loads the saved values into the adapter (see its
            // setter).
            binder.Bind(() => CustomPlaceholders, () => Model.CustomPlaceholders);

            binder.Bind(() => deadlineBlock.Visibility, () => Model.ShowDeadline.ToVisible());
            binder.Bind(() => deadlineSwitch.Checked, () => Model.DeadlineOn);
            binder.Bind(() => deadlineButton.Text, () => Model.DeadlineText);
            binder.Bind(() => deadlineButton.Visibility, () => Model.DeadlineOn.ToVisible());
            binder.BindAction(deadlineButton.OnClick(), () => Model.ChangeDeadline());
            // Set once here rather than bound, so later changes to DeadlineInformationText do not
            // reach the view.
            deadlineInformationTextView.SetHtmlWithLinks(Model.DeadlineInformationText);
            binder.Bind(() => deadlineInformationTextView.Visibility, () => Model.ShowDeadlineUnderText.ToVisible());
            binder.BindAction(deadlineInformationTextView.OnClick(), () => Model.GoToDeadlineInformationInWeb());

            binder.Bind(() => commentEditText.Hint, () => Model.CommentHintText);
            binder.Bind(() => commentEditText.Text, () => Model.Comment);
            binder.Bind(() => commentEditText.WarningText, () => Model.CommentWarningText);
            binder.BindAction(commentEditText.OnAfterLostFocus(), () => Model.CommentLostFocus());
            binder.Bind(() => reasonDateEditText.Text, () => Model.ReasonDateText);
            binder.Bind(() => reasonDateEditText.Visibility, () => Model.ShowReasonDate.ToVisible());
            binder.BindAction(reasonDateEditText.OnClick(), () => Model.ChangeReasonDate());

            // The setter skips rebuilding when the file ids are unchanged.
            binder.Bind(() => AttachedImages, () => Model.AttachedImages);
            // Added with +=; the list reports the clicked item, which is a ServerFileId boxed by
            // the AttachedImages setter, so the cast to Guid holds as long as that setter is the
            // only source of the list's items.
            binder.BindAction<object>(action => imagesQuasiList.OnItemClick += action, id => Model.OpenAttachedImagePreview((Guid)id));
            binder.BindAction(attachImageButton.OnClick(), () => Model.AttachImage());
            // The delete button exists only for recognized documents.
            binder.Bind(() => deleteButton.Visibility, () => Model.IsRecognizedDocument.ToVisible());
            binder.BindAction(deleteButton.OnClick(), () => Model.DeleteDocument());

            // The template fields are typed into their adapter; the model takes them just before it saves.
            binder.BindAction(action => OnSaveClick += action, () =>
            {
                // The order matters: swapping these two lines would save the document without the
                // template fields just typed.
                Model.SaveCustomPlaceholders(customPlaceholdersAdapter.GetValues());
                return Model.Save();
            });
            // Back asks the model to warn about unsaved changes instead of closing the screen at
            // once.
            binder.BindAction(action => OnBackClick += action, () => Model.ShowAlertAboutUnsavedChanges());

            // Whenever validation sends a new error list, errorView shows it; a non-empty list
            // scrolls the page to the top, while an empty list only clears the view and keeps the
            // scroll position.
            Model.validation.updateErrorList += list =>
            {
                errorView.Errors = list;
                if (list.Any())
                    mainScrollView.ScrollTo(0, 0);
            };
        }

        private List<DocumentFactureListItem> Items
        {
            get => itemsAdapter.Items;
            set => itemsAdapter.Items = value;
        }

        /// <summary>The template's field names: a new template's fields start from the document's values.</summary>
        private string[] CustomPlaceholders
        {
            get => customPlaceholderNames;
            set
            {
                customPlaceholderNames = value;
                // The values go to the adapter before the names go to the list, so the adapter
                // already holds them when the list gets its rows.
                customPlaceholdersAdapter.SetValues(Model.CustomPlaceholdersValues);
                customPlaceholdersQuasiList.Items = value;
            }
        }

        /// <summary>The images shown; the list is built again only when they change.</summary>
        private ServerFileStream[] AttachedImages
        {
            get => attachedImages;
            set
            {
                // The comparison is by ServerFileId and in order: old ids [a, b] with new [a, b]
                // return at once, while [b, a] or [a] rebuild the list. The new value must not be
                // null, because Select runs on it.
                if (attachedImages != null && attachedImages.Select(x => x.ServerFileId).SequenceEqual(value.Select(x => x.ServerFileId)))
                    return;
                attachedImages = value;
                imagesAdapter.SetServerFileStreams(value);
                // The list's items are the boxed ids that the click handler in Bind casts back to
                // Guid.
                imagesQuasiList.Items = value.Select(x => (object)x.ServerFileId).ToArray();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Back from the contractor's card or from the web requisites: their data may have changed.
            if (Model.NeedReload)
            {
                // The flag is cleared first, so each return from the other screen causes one
                // reload.
                Model.NeedReload = false;
                Model.ReloadSimpleDocumentContractorData();
                // Pushes the reloaded model values out to every bound view.
                binder.ScatterOnUiThread();
            }
            else if (Model.GoToWeb)
            {
                Model.GoToWeb = false;
                // ReloadData is awaited only by the continuation, which rescatters on the UI
                // thread. ContinueWith without options runs whether the task succeeds or fails.
                Model.ReloadData().ContinueWith(_ => binder.ScatterOnUiThread());
            }
            // Errors already on screen are checked again against the current data. This runs at
            // once and does not wait for a ReloadData started above.
            if (errorView.Errors.Any())
                binder.ValidateAll();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.MenuSaveButton, menu);
            // A new document gets "Добавить" (add) and an existing one "Сохранить" (save).
            menu.FindItem(Resource.Id.menu_save).SetTitle(Model.IsNewDocument ? "Добавить" : "Сохранить");
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the save item is handled here; every other item goes to the base class.
            if (item.ItemId == Resource.Id.menu_save)
            {
                OnSaveClick();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // The base method is not called, so the activity does not close here; closing is left
            // to the model's unsaved-changes alert.
            OnBackClick();
        }
    }
}
