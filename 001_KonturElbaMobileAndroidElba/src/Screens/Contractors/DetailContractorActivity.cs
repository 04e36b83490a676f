/*
 * Android screen that shows one contractor's details and forwards user actions to a
 * DetailContractorViewModel through a ModelBinder. OnActivityCreate looks up the views from the
 * layout and hides the money, document, GoToFocus and reconciliation parts. Bind then ties view
 * text and visibility to model properties and clicks to model actions, and turns those hidden
 * parts back on. Bind also calls FabButtonConfiguration, which inflates the floating action menu
 * and creates the animator that the FAB, background-tap and back handlers use to open and close
 * it. OnResume reloads the model when the injected marker reports that the contractor was updated.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors {
    /// <summary>
    /// ConfigChanges ScreenSize and Orientation keep the activity from being recreated on rotation,
    /// so views and bindings set up once survive it. AdjustPan pans the window instead of resizing
    /// it when the soft keyboard opens.
    /// </summary>
    [InnerPageStyle(null)]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class DetailContractorActivity : BaseElbaActivity<DetailContractorViewModel> {
        /// <summary>
        /// View fields taken from the Contractor_Detail layout in OnActivityCreate. Bind
        /// dereferences them, so they must be assigned before Bind runs.
        /// </summary>
        private View informationBlock;
        private LabeledTextView addressLabel;
        private LabeledTextView postAddressLabel;
        private LabeledTextView siteLabel;
        private LabeledTextView fullNameLabel;
        private LabeledTextView representativeNameGenitiveLabel;
        private LabeledTextView fioForSignatureLabel;
        private LabeledTextView innLabeledTextView;
        private LabeledTextView kppLabeledTextView;
        private LabeledTextView ogrnLabeledTextView;
        private LabeledTextView okpoLabeledTextView;
        private View groupBlock;
        private TextButtonWithImageAndArrow groupTitleTextView;
        private Button addCommentButton;
        private Button addContactButton;
        private QuasiList commentsQuasiList;
        private ContractorCommentsQuasiListAdapter commentsQuasiAdapter;
        private QuasiList contactsQuasiList;
        private ContractorContactsQuasiListAdapter contactsQuasiAdapter;
        private View commentsBlock;
        private View contactsBlock;
        private Button addBankAccountButton;
        private Button goToFocusButton;
        private View bankAccountsBlock;
        private QuasiList bankAccountsQuasiList;
        private TextView bankAccountsTitleTextView;
        private Button deleteButton;
        private LabeledTextView passportDataLabel;
        private View moneyBlock;
        private View documentBlock;
        private TextButtonWithImageAndArrow moneyIncomingButton;
        private TextButtonWithImageAndArrow moneyOutcomingButton;
        private TextButtonWithImageAndArrow documentIncomingButton;
        private TextButtonWithImageAndArrow documentOutcomingButton;
        private View additionalTopPadding;
        private Button goToReconciliationButton;
        private View oldReconciliationActsBlock;
        private SpecialTextView stateTextView;
        private MoneyTextView sumTextView;
        private SpecialTextView descriptionTextView;
        private SpecialTextView dateTextView;
        private TextButtonWithImageAndArrow allReconciliationActsButton;
        private LinearLayout lastReconciliationAct;
        private View reconciliationTitle;

        /// <summary>
        /// Stays null until FabButtonConfiguration runs inside Bind. The callbacks and OnResume use
        /// ?. for that reason, while the FAB, background and back handlers dereference it directly.
        /// </summary>
        private FABAndSheetAnimator fabAndSheetAnimator;

        /// <summary>
        /// Clickable rows of the FAB menu. They come from the separately inflated
        /// ContractorDetail_FAB view, not from the activity layout, and are assigned in
        /// FabButtonConfiguration.
        /// </summary>
        private View billClickableBlock;
        private View actClickableBlock;
        private View deliveryNoteClickableBlock;
        private View simplifiedDocumentClickableBlock;
        private View incomingMoneyClickableBlock;
        private View outcomingMoneyClickableBlock;
        private View contractClickableBlock;
        private View otherDocClickableBlock;

        /// <summary>
        /// The starting value is Equals until the binder pushes the last reconciliation act's sum
        /// type.
        /// </summary>
        private ContractorReconciliationInitialSumType sumType = ContractorReconciliationInitialSumType.Equals;

        /// <summary>
        /// Starts as an empty delegate, so OnOptionsItemSelected can invoke it without a null check
        /// even before Bind adds the GoToContractorEdit handler.
        /// </summary>
        public event Action OnEditClick = () => { };

        /// <summary>
        /// Filled by the container through [Inject] and queried in OnResume to decide whether the
        /// model must be reloaded.
        /// </summary>
        [Inject] private readonly ContractorUpdatedMarker contractorUpdatedMarker;

        /// <summary>
        /// Returning true asks the base activity to show the static FAB, whose click arrives in
        /// ClickOnStaticFAB.
        /// </summary>
        protected override bool IsShowStaticFab { get { return true; } }

        protected override int GetLayoutId() {
            return Resource.Layout.Contractor_Detail;
        }

        /// <summary>
        /// Only looks up views and sets the starting visibility. Nothing here reads the model, and
        /// all bindings are added later in Bind.
        /// </summary>
        protected override void OnActivityCreate() {
            deleteButton = FindViewById<Button>(Resource.Id.contractor_delete_button);
            informationBlock = FindViewById(Resource.Id.contractor_information_block);
            addressLabel = FindViewById<LabeledTextView>(Resource.Id.contractor_address);
            postAddressLabel = FindViewById<LabeledTextView>(Resource.Id.contractor_postaddress);
            siteLabel = FindViewById<LabeledTextView>(Resource.Id.contractor_site);
            fullNameLabel = FindViewById<LabeledTextView>(Resource.Id.contractor_fullname);
            fioForSignatureLabel = FindViewById<LabeledTextView>(Resource.Id.contractor_fio_for_signature);
            representativeNameGenitiveLabel = FindViewById<LabeledTextView>(Resource.Id.contractor_representativeNameGenitive);
            innLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.contractor_inn);
            kppLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.contractor_kpp);
            ogrnLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.contractor_ogrn);
            okpoLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.contractor_okpo);
            passportDataLabel = FindViewById<LabeledTextView>(Resource.Id.contractor_passport_data);

            groupBlock = FindViewById(Resource.Id.contractor_group_block);
            groupTitleTextView = FindViewById<TextButtonWithImageAndArrow>(Resource.Id.contractor_group_textview);

            
            addCommentButton = FindViewById<Button>(Resource.Id.contractor_add_comment_button);
            commentsBlock = FindViewById(Resource.Id.contractor_comments_block);
            commentsQuasiList = FindViewById<QuasiList>(Resource.Id.contractor_comments_list);
            // The comments adapter is kept in a field because Bind subscribes to its DeleteClick
            // event. The bank accounts adapter below is not kept, since only the list's
            // OnItemClick is used for it.
            commentsQuasiAdapter = new ContractorCommentsQuasiListAdapter(LayoutInflater, this);
            commentsQuasiList.Adapter = commentsQuasiAdapter;
            
            addBankAccountButton = FindViewById<Button>(Resource.Id.contractor_add_bank_account_button);
            bankAccountsBlock = FindViewById(Resource.Id.contractor_bankaccounts_block);
            bankAccountsQuasiList = FindViewById<QuasiList>(Resource.Id.contractor_bankaccounts_list);
            bankAccountsQuasiList.Adapter = new BankAccountQuasiListAdapter(LayoutInflater);
            bankAccountsTitleTextView = FindViewById<TextView>(Resource.Id.contractor_bankaccounts_title_text_view);

            addContactButton = FindViewById<Button>(Resource.Id.contractor_add_contact_button);
            contactsBlock = FindViewById(Resource.Id.contractor_contacts_block);
            contactsQuasiList = FindViewById<QuasiList>(Resource.Id.contractor_contacts_list);
            contactsQuasiAdapter = new ContractorContactsQuasiListAdapter(LayoutInflater);
            contactsQuasiList.Adapter = contactsQuasiAdapter;
            
            moneyBlock = FindViewById(Resource.Id.money_container);
            moneyIncomingButton = FindViewById<TextButtonWithImageAndArrow>(Resource.Id.contractor_incoming_button);
            moneyOutcomingButton = FindViewById<TextButtonWithImageAndArrow>(Resource.Id.contractor_outcoming_button);
            
            documentBlock = FindViewById(Resource.Id.documents_container);
            documentIncomingButton = FindViewById<TextButtonWithImageAndArrow>(Resource.Id.contractor_incoming_documents_list_button);
            documentOutcomingButton = FindViewById<TextButtonWithImageAndArrow>(Resource.Id.contractor_outcoming_documents_list_button);

            additionalTopPadding = FindViewById(Resource.Id.contractor_additional_padding);

            // Money and document blocks start hidden. Bind makes the document block visible and
            // lets ShowGoToKdrLinesBlock decide the money block.
            moneyBlock.Visibility = ViewStates.Gone;
            documentBlock.Visibility = ViewStates.Gone;
            
            // The GoToFocus and reconciliation controls also start hidden, and Bind sets them
            // visible unconditionally.
            goToFocusButton = FindViewById<Button>(Resource.Id.contractor_documents_focus_button);
            goToFocusButton.Visibility = ViewStates.Gone;

            goToReconciliationButton = FindViewById<Button>(Resource.Id.contractor_documents_reconciliation_act_button);
            goToReconciliationButton.Visibility = ViewStates.Gone;

            reconciliationTitle = FindViewById(Resource.Id.contractor_documents_reconciliation_title);
            reconciliationTitle.Visibility = ViewStates.Gone;
            
            oldReconciliationActsBlock = FindViewById(Resource.Id.old_reconciliation_container);
            oldReconciliationActsBlock.Visibility = ViewStates.Gone;
            
            // The child views are searched inside lastReconciliationAct, so the generic ids state,
            // sum, description and date resolve within that container.
            lastReconciliationAct = FindViewById<LinearLayout>(Resource.Id.last_reconciliation_act);
            stateTextView = lastReconciliationAct.FindViewById<SpecialTextView>(Resource.Id.state);
            sumTextView = lastReconciliationAct.FindViewById<MoneyTextView>(Resource.Id.sum);
            descriptionTextView = lastReconciliationAct.FindViewById<SpecialTextView>(Resource.Id.description);
            dateTextView = lastReconciliationAct.FindViewById<SpecialTextView>(Resource.Id.date);
            allReconciliationActsButton = FindViewById<TextButtonWithImageAndArrow>(Resource.Id.contractor_documents_button_all_reconciliation);
        }

        /// <summary>
        /// Bind calls take a view-side target and a model-side source. BindAction calls take a way
        /// to attach a handler and the model action to run when it fires.
        /// </summary>
        public override void Bind(ModelBinder binder) {
            binder.Bind(() => informationBlock.Visibility, () => Model.ShowInformationBlock.ToVisible());
            binder.Bind(() => addressLabel.Text, () => Model.Contractor.Address);
            // Here the binder-wrapped action is assigned to the label's OnClickAction property
            // rather than subscribed to an event, so a later assignment would replace it.
            binder.BindAction(action => addressLabel.OnClickAction = action, () => Model.GoToAddress());
            binder.Bind(() => postAddressLabel.Text, () => Model.PostAddress);
            binder.Bind(() => postAddressLabel.Visibility, () => Model.PostAddressVisible.ToVisible());
            // The post address label works as a link only while the model reports
            // MultipleAddresses.
            binder.Bind(() => postAddressLabel.LinkMode, () => Model.MultipleAddresses);
            binder.BindAction(action => postAddressLabel.OnClickAction = action, () => Model.GoToPostAddress());
            binder.Bind(() => fullNameLabel.Text, () => Model.Contractor.Name);
            binder.Bind(() => fullNameLabel.Hint, () => Model.FullNameLabel);
            binder.Bind(() => siteLabel.Text, () => Model.Contractor.Site);
            // The site label is shown as a link only when SiteIsValid; GoToSite is still bound as
            // its click action.
            binder.Bind(() => siteLabel.LinkMode, () => Model.SiteIsValid);
            binder.BindAction(action => siteLabel.OnClickAction = action, () => Model.GoToSite());
            binder.Bind(() => fioForSignatureLabel.Text, () => Model.Contractor.FioForSignature);
            binder.Bind(() => representativeNameGenitiveLabel.Text, () => Model.Contractor.RepresentativeNameGenitive);
            binder.Bind(() => innLabeledTextView.Text, () => Model.Contractor.Inn);
            binder.Bind(() => kppLabeledTextView.Text, () => Model.Contractor.Kpp);
            binder.Bind(() => okpoLabeledTextView.Text, () => Model.Contractor.Okpo);
            binder.Bind(() => ogrnLabeledTextView.Hint, () => Model.OrgnLabel);
            binder.Bind(() => ogrnLabeledTextView.Text, () => Model.Contractor.Ogrn);
            binder.Bind(() => passportDataLabel.Text, () => Model.Contractor.PassportData);
            binder.Bind(() => additionalTopPadding.Visibility, () => Model.ShowAndroidAdditionalPadding.ToVisible());
            
            binder.Bind(() => groupTitleTextView.Text, () => Model.GroupName);
            binder.BindAction(groupTitleTextView.OnClick(), () => Model.ChangeGroup());

            binder.BindAction(deleteButton.OnClick(), () => Model.DeleteContractor());

            binder.Bind(() => commentsQuasiList.Items, () => Model.Comments);
            binder.BindAction(addCommentButton.OnClick(), () => Model.AddComment());
            // The adapter's DeleteClick passes the whole comment, but only its Id reaches
            // DeleteComment.
            binder.BindAction<MobileContractorComment>(
                action => commentsQuasiAdapter.DeleteClick += action,
                comment => Model.DeleteComment(comment.Id));

            binder.Bind(() => contactsQuasiList.Items, () => Model.Contacts);
            binder.BindAction(addContactButton.OnClick(), () => Model.AddContact());
            // QuasiList.OnItemClick hands over an untyped item, and the cast relies on Items
            // holding only the MobileContractorContact values from Model.Contacts.
            binder.BindAction<MobileContractorContact>(
                action => contactsQuasiList.OnItemClick += t => action((MobileContractorContact) t),
                contact => Model.OpenContact(contact));
            
            binder.Bind(() => bankAccountsTitleTextView.Text, () => Model.BankAccountsTitle);
            binder.Bind(() => bankAccountsQuasiList.Items, () => Model.BankAccountsViews);
            binder.BindAction(addBankAccountButton.OnClick(), () => Model.AddBankAccount());
            // Same pattern as contacts. Clicked items are cast to BankAccountViewData, the type
            // the list is filled with from BankAccountsViews.
            binder.BindAction<BankAccountViewData>(
                action => bankAccountsQuasiList.OnItemClick += t => action((BankAccountViewData)t),
                bankAccount => Model.EditBankAccount(bankAccount));

            // Must run before the document and money bindings below. They subscribe to the
            // clickable block fields, which are assigned only inside this call, and would throw
            // NullReferenceException otherwise.
            FabButtonConfiguration();
            binder.Bind(() => Title, () => Model.Title);

            // Each document row ignores the sender and event args and goes through
            // GoToCreateDocument, which adds the menu-hiding callback for the model to call.
            binder.BindAction(
                action => billClickableBlock.Click += (_, __) => { action(); },
                () => GoToCreateDocument(MobileDocumentType.Bill));
            binder.BindAction(
                action => actClickableBlock.Click += (_, __) => { action(); },
                () => GoToCreateDocument(MobileDocumentType.Act));
            binder.BindAction(
                action => contractClickableBlock.Click += (_, __) => { action(); },
                () => GoToCreateDocument(MobileDocumentType.Contract));
            binder.BindAction(
                action => otherDocClickableBlock.Click += (_, __) => { action(); },
                () => GoToCreateDocument(MobileDocumentType.OtherDocuments));
            binder.BindAction(
                action => deliveryNoteClickableBlock.Click += (_, __) => { action(); },
                () => GoToCreateDocument(MobileDocumentType.DeliveryNote));
            binder.BindAction(
                action => simplifiedDocumentClickableBlock.Click += (_, __) => { action(); },
                () => GoToCreateDocument(MobileDocumentType.SimplifiedDocument));

            // The money rows pass the model a callback that hides the FAB menu. ?. covers the case
            // where the animator is not created.
            binder.BindAction(incomingMoneyClickableBlock.OnClick(),
                () => Model.CreateIncomingMoney(() => fabAndSheetAnimator?.HideMenu(false)));

            binder.BindAction(outcomingMoneyClickableBlock.OnClick(),
                () => Model.CreateOutcomingMoney(() => fabAndSheetAnimator?.HideMenu(false)));

            // Adds the edit action to OnEditClick, which the toolbar edit item raises in
            // OnOptionsItemSelected.
            binder.BindAction(
                action => OnEditClick += action,
                () => Model.GoToContractorEdit());
            
            // This reverses the hiding done in OnActivityCreate for the document block; the money
            // block instead follows the model flag.
            documentBlock.Visibility = ViewStates.Visible;
            binder.Bind(() => moneyBlock.Visibility, () => Model.ShowGoToKdrLinesBlock.ToVisible());
            binder.BindAction(documentIncomingButton.OnClick(), () => Model.GoToDocumentsListIncoming());
            binder.BindAction(documentOutcomingButton.OnClick(), () => Model.GoToDocumentsListOutcoming());
            binder.BindAction(moneyIncomingButton.OnClick(), () => Model.GoToKdrLineListIncoming());
            binder.BindAction(moneyOutcomingButton.OnClick(), () => Model.GoToKdrLineListOutcoming());
            binder.Bind(() => documentIncomingButton.Text, () => Model.DocumentIncomingButtonText);
            binder.Bind(() => documentOutcomingButton.Text, () => Model.DocumentOutcomingButtonText);
            binder.Bind(() => moneyIncomingButton.Text, () => Model.MoneyIncomingButtonText);
            binder.Bind(() => moneyOutcomingButton.Text, () => Model.MoneyOutcomingButtonText);
            
            goToFocusButton.Visibility = ViewStates.Visible;
            binder.BindAction(goToFocusButton.OnClick(), () => Model.GoToFocus());

            goToReconciliationButton.Visibility = ViewStates.Visible;
            reconciliationTitle.Visibility = ViewStates.Visible;
            binder.BindAction(goToReconciliationButton.OnClick(), () => Model.GoToCreateReconciliation());
            binder.BindAction(allReconciliationActsButton.OnClick(), () => Model.GoToReconciliationList());
            binder.Bind(() => oldReconciliationActsBlock.Visibility, () => Model.ShowOldReconciliationActsBlock.ToVisible());
            binder.BindAction(lastReconciliationAct.OnClick(), () => Model.GoToLastReconciliationAct());
            binder.Bind(() => stateTextView.Text, () => Model.LastReconciliationActView.StateText);
            binder.Bind(() => sumTextView.Sum, () => Model.LastReconciliationActView.Sum);
            // Binds into the private SumType property rather than a view, so each time the model's
            // sum type changes its setter recolors sumTextView.
            binder.Bind(() => SumType, () => Model.LastReconciliationActView.SumType);
            binder.Bind(() => descriptionTextView.Text, () => Model.LastReconciliationActView.DescriptionText);
            binder.Bind(() => dateTextView.Text, () => Model.LastReconciliationActView.DatePeriod);
        }

        /// <summary>
        /// The getter returns the stored field. The setter stores the value first and then asks
        /// UIHelpersAndroid for the color matching that sum type in sumTextView's context.
        /// </summary>
        private ContractorReconciliationInitialSumType SumType {
            get { return sumType; }
            set {
                sumType = value;
                var context = sumTextView.Context;
                var color = UIHelpersAndroid.GetReconciliationSumColor(sumType, context);

                sumTextView.SetTextColor(color);
            }
        }

        /// <summary>
        /// Shared by the six document rows. It passes the chosen document type and a callback that
        /// hides the FAB menu, and returns the model's task unchanged.
        /// </summary>
        private Task<Core.ModelBinding.ActionResults.IActionResult> GoToCreateDocument(MobileDocumentType type) {
            return Model.GoToCreateDocument(type, () => fabAndSheetAnimator?.HideMenu(false));
        }

        /// <summary>
        /// The base handler runs first, then the menu sheet is shown through the animator.
        /// </summary>
        protected override void ClickOnStaticFAB() {
            base.ClickOnStaticFAB();
            fabAndSheetAnimator.ShowMenu();
        }

        /// <summary>
        /// A tap on the dimmed background behind the open menu closes it with HideMenu(true).
        /// </summary>
        public override void ClickOnFABBackground() {
            fabAndSheetAnimator.HideMenu(true);
        }

        /// <summary>
        /// With the menu closed, back runs the base behavior. With it open, back only closes the
        /// menu. For example, a first press with the menu open hides it, and a second press goes to
        /// the base handler. HideMenu(true) is called in both cases.
        /// </summary>
        public override void OnBackPressed() {
            if (!fabAndSheetAnimator.IsMenuOpened) {
                base.OnBackPressed();
            }

            fabAndSheetAnimator.HideMenu(true);
        }

        /// <summary>
        /// Inflates the menu with attachToRoot false and then adds it to SheetsLayout explicitly.
        /// Its rows are looked up on the inflated view. The animator receives the static FAB, that
        /// view and the background hide/show callbacks.
        /// </summary>
        private void FabButtonConfiguration() {
            RelativeLayout relativeLayout = SheetsLayout;
            View view = LayoutInflater.Inflate(Resource.Layout.ContractorDetail_FAB, relativeLayout, false);
            relativeLayout.AddView(view);

            billClickableBlock = view.FindViewById(Resource.Id.document_bill_clickable_block);
            actClickableBlock = view.FindViewById(Resource.Id.document_act_clickable_block);
            contractClickableBlock = view.FindViewById(Resource.Id.document_contract_clickable_block);
            otherDocClickableBlock = view.FindViewById(Resource.Id.document_other_torg_clickable_block);
            deliveryNoteClickableBlock = view.FindViewById(Resource.Id.document_delivery_note_clickable_block);
            simplifiedDocumentClickableBlock = view.FindViewById(Resource.Id.document_simplified_document_clickable_block);
            incomingMoneyClickableBlock = view.FindViewById(Resource.Id.money_income_button);
            outcomingMoneyClickableBlock = view.FindViewById(Resource.Id.money_outcome_button);

            fabAndSheetAnimator = new FABAndSheetAnimator(StaticFab, view, HideFabBackground, ShowFabBackground);
        }

        /// <summary>
        /// When the marker reports an update, the model is re-initialized with the same contractor
        /// Id before base.OnResume. The menu is then hidden so the screen resumes with it closed.
        /// </summary>
        protected override void OnResume() {
            if (contractorUpdatedMarker.IsUpdated()) {
                Model.Init(Model.Contractor.Id);
            }

            base.OnResume();
            fabAndSheetAnimator?.HideMenu(false);
        }

        /// <summary>
        /// Inflates the contractor detail menu, which holds the edit item, and returns true so the
        /// menu is shown.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu) {
            MenuInflater.Inflate(Resource.Menu.contractor_detail_mnu, menu);
            return true;
        }

        /// <summary>
        /// Only the edit item is handled here, by raising OnEditClick. Every other item falls
        /// through to the base handler.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item) {
            // ReSharper disable once ConvertIfStatementToSwitchStatement
            if (item.ItemId == Resource.Id.editContractorButton) {
                OnEditClick();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
