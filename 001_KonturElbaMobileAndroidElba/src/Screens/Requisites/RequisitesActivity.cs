/*
 * Shows an organization's requisites screen: INN entry, organization data, taxes and bank
 * accounts. OnActivityCreate looks up every view into fields, and Bind then ties each view
 * property to a view-model value and each view event to a view-model action. Model callbacks for
 * validation errors and refresh state are marshalled onto the UI thread through the injected
 * IUiThread. The edit menu item's visibility goes through a wrapper property, because the binder
 * can set it before the options menu exists. OnResume asks the model to reinitialise on every
 * return to the screen.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Requisites
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class RequisitesActivity : BaseElbaActivity<RequisitesViewModel>
    {
        /// <summary>
        /// Used by the handlers in Bind so that view updates triggered by model events run on the
        /// UI thread.
        /// </summary>
        [Inject] private readonly IUiThread uiThread;

        /// <summary>
        /// Stays null until OnCreateOptionsMenu has inflated the menu.
        /// </summary>
        [CanBeNull] private IMenuItem editMenuItem { get; set; }

        /// <summary>
        /// Lets the binder target the menu item before it exists, and OnCreateOptionsMenu later
        /// applies the current model value.
        /// </summary>
        private bool editMenuItemVisibility
        {
            // Reports visible while the item is still null, so the getter never dereferences a
            // missing menu.
            get => editMenuItem == null || editMenuItem.IsVisible;
            // The null-conditional makes this a no-op before the menu is created, so a value bound
            // too early is dropped here and re-applied in OnCreateOptionsMenu.
            set => editMenuItem?.SetVisible(value);
        }

        /// <summary>
        /// A floating button tap raises OnShareClick, which Bind routes to Model.ShareRequisities.
        /// </summary>
        protected override void ClickOnFAB()
        {
            OnShareClick();
        }
        protected override int GetLayoutId()
        {
            return Resource.Layout.requisites_activity;
        }
        
        /// <summary>
        /// Every field assigned here is dereferenced in Bind, so this lookup must finish before
        /// binding starts.
        /// </summary>
        protected override void OnActivityCreate()
        {
            refreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.RequisitesRefreshLayout);
            refreshLayout.SetLoaderColors(this);

            var taxesLabel = FindViewById<LabeledTextView>(Resource.Id.TaxesFormGroup);
            // The taxes text view is looked up inside the label's subtree rather than the whole
            // activity.
            taxesTextView = taxesLabel.FindViewById<SpecialTextView>(Resource.Id.TaxesTextView);
            taxBlock = FindViewById(Resource.Id.TaxesBlock);
            floatButton = FloatActionButton;
            floatButton.SetImageResource(Resource.Drawable.ShareIcon);
            errorView = FindViewById<ErrorView>(Resource.Id.ErrorsContainer);
            innInputBox = FindViewById(Resource.Id.InnInputBox);
            dataBlock = FindViewById(Resource.Id.DataBlock);
            closingDateTextView = FindViewById<TextView>(Resource.Id.ClosingDateTextView);
            bankAccountsBlock = FindViewById(Resource.Id.BankAccounts);
            innEditText = FindViewById<LabeledNumberEditText>(Resource.Id.InnNumberEditText);
            manualRequisitesButton = FindViewById<Button>(Resource.Id.ManualMode);
            progressBar = FindViewById<ProgressBar>(Resource.Id.ProgressBar);
            aboutAutomaticRequisitesTextView = FindViewById(Resource.Id.AboutAutomaticRequisitesTextView);
            setTaxButton = FindViewById<Button>(Resource.Id.SetTaxButton);
            numbersBlock = FindViewById(Resource.Id.NumbersWithIcons);
            innAndOkpoBlock = FindViewById(Resource.Id.InnAndOkpo);
            ogrnAndKppBlock = FindViewById(Resource.Id.OgrnAndKpp);
            noRequisitesForManagerTextView = FindViewById(Resource.Id.OnlyForManager);
            innLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.InnWithIconLabel);
            // Registering this activity as the listener makes a long press on the INN label open
            // the menu built in OnCreateContextMenu.
            innLabeledTextView.SetOnCreateContextMenuListener(this);
            organizationNameTextView = FindViewById<TextView>(Resource.Id.FullNameTextView);
            registrationDateLabeledEditText = FindViewById<LabeledTextView>(Resource.Id.RegistrationDateEditText);
            businessAddressLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.Address);
            addBankAccountButton = FindViewById<Button>(Resource.Id.AddBankAccountButton);
            bankAccountsTitleTextView = FindViewById<TextView>(Resource.Id.BankAccountsTitle);
            phoneLabel = FindViewById<LabeledTextView>(Resource.Id.Phone);
            ogrnLabel = FindViewById<LabeledTextView>(Resource.Id.OgrnLabel);
            kppLabel = FindViewById<LabeledTextView>(Resource.Id.KppLabel);
            okpoLabel = FindViewById<LabeledTextView>(Resource.Id.OkpoLabel);
            bossLabel = FindViewById<LabeledTextView>(Resource.Id.Boss);
            accountantLabel = FindViewById<LabeledTextView>(Resource.Id.Accountant);
            postOfTheBossLabeledTextView = FindViewById<LabeledTextView>(Resource.Id.PostOfTheBoss);
            emploeesLabel = FindViewById<LabeledTextView>(Resource.Id.Emploee);
            bankAccountsQuasiList = FindViewById<QuasiList>(Resource.Id.BankAccountsQuasiList);
            // The adapter is set here, before Bind assigns Items to the list.
            bankAccountsQuasiList.Adapter = new BankAccountQuasiListAdapter(LayoutInflater);
        }

        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            // Item id 5 must stay equal to the id checked in OnContextItemSelected.
            menu.Add(0, 5, 0, "Скопировать");
            base.OnCreateContextMenu(menu, v, menuInfo);
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
            var menuId = item.ItemId;

            // Id 5 is the copy item added in OnCreateContextMenu; any other id falls through to
            // the base handling.
            if (menuId == 5)
            {
                Model.CopyInnToClipboard();
                return true;
            }

            return base.OnContextItemSelected(item);
        }

        public override void Bind(ModelBinder binder)
        {
            // Each Bind pairs a target view property with a source expression on the model.
            binder.Bind(() => closingDateTextView.Visibility, () => Model.ShowClosingDate.ToVisible());
            binder.Bind(() => closingDateTextView.Text, () => Model.ClosingDate);
            binder.Bind(() => taxBlock.Visibility, () => Model.IsInnFilled.ToVisible());
            binder.Bind(() => taxesTextView.Visibility, () => Model.ShowTaxes.ToVisible());
            binder.Bind(() => setTaxButton.Visibility, () => Model.ShowSetTaxButton.ToVisible());
            binder.Bind(() => taxesTextView.Html, () => Model.TaxesHtmlList);
            // The block shows when either number is filled. For example, an OGRN with an empty KPP
            // still makes it visible; it hides only when both are empty.
            binder.Bind(() => ogrnAndKppBlock.Visibility, () => (Model.Organization.Ogrn.IsFilled() || Model.Organization.Kpp.IsFilled()).ToVisible());
            binder.Bind(() => innAndOkpoBlock.Visibility, () => (Model.Organization.Inn.IsFilled() || Model.Organization.Okpo.IsFilled()).ToVisible());
            // This sits above the two sub-blocks, so hiding numbersBlock hides both regardless of
            // their own bindings.
            binder.Bind(() => numbersBlock.Visibility, () => Model.ShowInnKppOkpoOgrnInformation.ToVisible());
            binder.Bind(() => noRequisitesForManagerTextView.Visibility, () => Model.ShowNoRequisitesForManager.ToVisible());
            binder.Bind(() => innInputBox.Visibility, () => Model.ShowInnInputBox.ToVisible());
            binder.Bind(() => dataBlock.Visibility, () => Model.ShowDataBlock.ToVisible());
            binder.Bind(() => bankAccountsBlock.Visibility, () => Model.ShowBankAccounts.ToVisible());
            binder.Bind(() => floatButton.Visibility, () => Model.IsInnFilled.ToVisible());
            // Binds to the wrapper property rather than the menu item, so the binding works before
            // the menu is inflated.
            binder.Bind(() => editMenuItemVisibility, () => Model.ShowEditMenu);
            binder.Bind(() => addBankAccountButton.Visibility, () => Model.ShowAddBankAccountButton.ToVisible());
            binder.Bind(() => innEditText.Text, () => Model.Inn);
            binder.BindAction(innEditText.OnTextChange(), () => Model.InnChanged());
            // While data is loading, INN input is disabled, the progress bar shows and the
            // manual-mode button hides, as the next bindings set.
            binder.Bind(() => innEditText.Enabled, () => Model.LoadingDataFromFocus == false);
            binder.Bind(() => aboutAutomaticRequisitesTextView.Visibility, () => (!Model.ShowFullRequisitesForm).ToVisible());
            binder.Bind(() => progressBar.Visibility, () => Model.LoadingDataFromFocus.ToVisible());
            binder.Bind(() => manualRequisitesButton.Visibility, () => (!Model.LoadingDataFromFocus).ToVisible());
            binder.BindAction(manualRequisitesButton.OnClick(), () => Model.GoToManualMode());
            binder.Bind(() => innLabeledTextView.Text, () => Model.Organization.Inn);
            binder.Bind(() => organizationNameTextView.Visibility, () => Model.ShowOrganizationName.ToVisible());
            binder.Bind(() => organizationNameTextView.Text, () => Model.OrganizationFullName);
            binder.Bind(() => businessAddressLabeledTextView.Text, () => Model.Organization.BusinessAddress);
            binder.Bind(() => registrationDateLabeledEditText.Text, () => Model.DateOfRegistration);
            binder.Bind(() => phoneLabel.Text, () => Model.Organization.Phone);
            binder.Bind(() => ogrnLabel.Hint, () => Model.OgrnHint);
            binder.Bind(() => ogrnLabel.Text, () => Model.Organization.Ogrn);
            binder.Bind(() => kppLabel.Text, () => Model.Organization.Kpp);
            binder.Bind(() => okpoLabel.Text, () => Model.Organization.Okpo);
            binder.Bind(() => postOfTheBossLabeledTextView.Text, () => Model.Organization.PostOfTheBoss);
            binder.Bind(() => bossLabel.Text, () => Model.BossFullname);
            binder.Bind(() => accountantLabel.Text, () => Model.AccountantFullname);
            binder.Bind(() => emploeesLabel.Visibility, () => Model.HasEmploees.ToVisible());
            binder.Bind(() => bankAccountsQuasiList.Items, () => Model.BankAccountsViews);
            binder.BindAction(addBankAccountButton.OnClick(), () => Model.AddBankAccount());
            binder.Bind(() => bankAccountsTitleTextView.Text, () => Model.BankAccountsTitle);
            // The list hides when the model holds zero bank account views.
            binder.Bind(() => bankAccountsQuasiList.Visibility, () => (Model.BankAccountsViews.Length > 0).ToVisible());
            // Subscribes to OnItemClick and casts each clicked item to BankAccountViewData before
            // passing it to Model.EditBankAccount. An item of any other type makes the cast throw.
            binder.BindAction<BankAccountViewData>(
                                       action =>
                                           bankAccountsQuasiList
                                               .OnItemClick += t => { action((BankAccountViewData)t); },
                                       bankAccount => Model.EditBankAccount(bankAccount));

            // The INN field's length limit comes from the model rather than the layout.
            innEditText.SetMaxLength(Model.InnLength);

            // This handler is added every time Bind runs, and it updates views through uiThread.
            // It replaces the shown errors and marks every bound field as an error.
            Model.validation.updateErrorList += list =>
            {
                uiThread.Invoke(() =>
                {
                    errorView.Errors = list;
                    binder.SetAllAsError();
                });
            };

            // OnEditClick is raised from OnOptionsItemSelected, and OnShareClick from ClickOnFAB.
            binder.BindAction(action => OnEditClick += action, () => Model.EditRequisites());
            binder.BindAction(setTaxButton.OnClick(), () => Model.EditTaxes());
            binder.BindAction(action => OnShareClick += action, () => Model.ShareRequisities());
            // The adapter lambda drops SwipeRefreshLayout's sender and args and just invokes the
            // bound action.
            binder.BindAction(action => refreshLayout.Refresh += (_, __) => action(), () => Model.OnPullToRefresh());

            // The model drives the spinner, so it stops only when the model reports false.
            Model.OnRefreshStateChanged += value =>
            {
                uiThread.Invoke(() =>
                {
                    refreshLayout.Refreshing = value;
                });
            };
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var menuId = item.ItemId;

            // Only the edit item is handled here; every other id goes to the base implementation.
            if (menuId == Resource.Id.EditRequisites)
            {
                OnEditClick();
                return true;
            }
            
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.requisites, menu);
            editMenuItem = menu.FindItem(Resource.Id.EditRequisites);
            // Applies the model's current value once the item exists, covering any value the
            // binder set while editMenuItem was still null.
            editMenuItemVisibility = Model.ShowEditMenu;

            // Returning true makes Android display the inflated menu.
            return true;
        }

        protected override void OnResume()
        {
            // The model is reinitialised before base.OnResume, so its state is refreshed each time
            // the screen comes back to the foreground.
            Model.Reinit();
            base.OnResume();
        }

        private ErrorView errorView;
        private QuasiList bankAccountsQuasiList;

        private Button addBankAccountButton;
        private TextView bankAccountsTitleTextView;

        private TextView organizationNameTextView;
        private LabeledTextView registrationDateLabeledEditText;
        private LabeledTextView businessAddressLabeledTextView;
        private LabeledTextView innLabeledTextView;
        private LabeledTextView phoneLabel;
        private LabeledTextView ogrnLabel;
        private LabeledTextView kppLabel;
        private LabeledTextView okpoLabel;
        private LabeledTextView bossLabel;
        private LabeledTextView accountantLabel;
        private LabeledTextView emploeesLabel;

        private View innInputBox;
        private LabeledNumberEditText innEditText;
        private Button manualRequisitesButton;
        private ProgressBar progressBar;
        private View aboutAutomaticRequisitesTextView;

        private View ogrnAndKppBlock;
        private View innAndOkpoBlock;
        private View numbersBlock;

        private FloatingActionButton floatButton;

        private View bankAccountsBlock;

        private View taxBlock;
        private SpecialTextView taxesTextView;
        private SwipeRefreshLayout refreshLayout;
        private LabeledTextView postOfTheBossLabeledTextView;
        private Button setTaxButton;
        private View dataBlock;
        private TextView closingDateTextView;
        private View noRequisitesForManagerTextView;

        /// <summary>
        /// Starting with empty delegates lets the handlers above raise these events without a null
        /// check, even when nothing has subscribed yet.
        /// </summary>
        public event Action OnEditClick = () => { };
        public event Action OnShareClick = () => { };
    }
}
