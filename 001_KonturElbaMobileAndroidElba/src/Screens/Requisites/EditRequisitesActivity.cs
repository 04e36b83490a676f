/*
 * Screen for editing an organization's requisites: the INN and other codes, names, address, boss
 * and accountant, and tax regime switches. OnActivityCreate looks up every view into fields, and
 * Bind then connects each field to the EditRequisitesViewModel through a ModelBinder, so Bind
 * depends on those fields already being set. Edits and lost-focus events flow to Model methods,
 * and model properties drive texts, visibility and enabled state. The options menu reaches
 * Model.Save through the OnSaveClick event, and a long press on the INN stub view reaches
 * Model.CopyInnToClipboard through the context menu.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Requisites
{
    /// <summary>
    /// AdjustPan keeps the window size when the soft keyboard opens. Declaring ScreenSize and
    /// Orientation as handled changes stops Android from recreating the activity on rotation, so
    /// the view fields and bindings made once stay valid.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    [InnerPageStyle]
    public class EditRequisitesActivity : BaseElbaActivity<EditRequisitesViewModel>
    {
        /// <summary>
        /// Menu item id given to the single context menu entry and matched again in
        /// OnContextItemSelected; it only has to be distinct within that menu.
        /// </summary>
        private const int CopyInnMenuItemId = 5;

        /// <summary>
        /// Injected, not passed in; it is read once in OnActivityCreate to pick the INN length
        /// limit.
        /// </summary>
        [Inject] private OrganizationRepository organizationRepository;

        /// <summary>
        /// Starts as an empty lambda so OnOptionsItemSelected can raise it without a null check,
        /// even before Bind has subscribed Model.Save.
        /// </summary>
        public event Action OnSaveClick = () => { };

        private ErrorView errorView;
        /// <summary>
        /// Visible only while INN editing is disabled (see InnLabeledEditTextEnabled). It carries
        /// the context menu listener, so the copy entry stays reachable when the INN edit text
        /// itself cannot be used.
        /// </summary>
        private View innLabeledEditTextStub;
        private LabeledNumberEditText innLabeledEditText;
        private LabeledNumberEditText kppLabeledEditText;
        private LabeledNumberEditText okpoLabeledEditText;
        private LabeledNumberEditText ogrnLabeledEditText;
        private LabeledEditText surnameLabeledEditText;
        private LabeledEditText nameLabeledEditText;
        private LabeledEditText patronymicLabeledEditText;
        private LabeledEditText organizationFullNameLabeledEditText;
        private LabeledEditText businessAddressLabeledEditText;
        private LabeledEditText phoneLabeledEditText;
        private NestedScrollView mainScrollView;
        private View ulBlock;
        private LabeledEditText bossSurnameLabeledEditText;
        private LabeledEditText bossNameLabeledEditText;
        private LabeledEditText bossPatronymicLabeledEditText;
        private LabeledEditText accountantPatronymicLabeledEditText;
        private LabeledEditText accountantNameLabeledEditText;
        private LabeledEditText accountantSurnameLabeledEditText;
        private SwitchCompat patentSwitch;
        private SpecialTextView patentSwitchWarningTextView;
        private SwitchCompat envdSwitch;
        private SwitchCompat usnSwitch;
        private RadioButton usn6RadioButton;
        private RadioButton usn15RadioButton;
        private LabeledDecimalEditText usn15DecimalEditText;
        private LabeledDecimalEditText usn6DecimalEditText;
        private View usnConfigView;
        private LabeledEditText postOfTheBossLabeledEditText;
        /// <summary>
        /// Besides being bound to visibility, its Top position is the scroll target that
        /// LayoutListener uses when the screen opens in SetUsn mode.
        /// </summary>
        private View taxBlockTitle;
        private SpecialTextView usn6RateComment;
        private SpecialTextView usn15RateComment;
        private LabeledEditText registrationDateLabeledEditText;
        private SwitchCompat hasEmployeesSwitch;
        private LinearLayout emploeesConfigView;
        private View warningTextBlock;
        private SpecialTextView warningTextView;
        private LabeledArrowButton setUsnForULLabeledArrowButton;

        protected override int GetLayoutId()
        {
            return Resource.Layout.screen_edit_requisites;
        }

        /// <summary>
        /// Runs the one-time view lookup. Every field assigned here is used without null checks in
        /// Bind and the other handlers.
        /// </summary>
        protected override void OnActivityCreate()
        {
            usnConfigView = FindViewById(Resource.Id.usnConfig);
            errorView = FindViewById<ErrorView>(Resource.Id.errorView);
            mainScrollView = FindViewById<NestedScrollView>(Resource.Id.mainScrollView);
            registrationDateLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.registrationDateLabeledEditText);
            hasEmployeesSwitch = FindViewById<SwitchCompat>(Resource.Id.hasEmployeesSwitch);
            emploeesConfigView = FindViewById<LinearLayout>(Resource.Id.emploeesConfigView);
            patentSwitch = FindViewById<SwitchCompat>(Resource.Id.patentSwitch);
            patentSwitchWarningTextView = FindViewById<SpecialTextView>(Resource.Id.patentSwitchWarningTextView);
            envdSwitch = FindViewById<SwitchCompat>(Resource.Id.envdSwitch);
            usnSwitch = FindViewById<SwitchCompat>(Resource.Id.usnCheckbox);
            usn6RadioButton = FindViewById<RadioButton>(Resource.Id.usn6RadioButton);
            usn15RadioButton = FindViewById<RadioButton>(Resource.Id.usn15RadioButton);
            usn6DecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.decimalEditText6);
            usn15DecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.decimalEditText15);
            usn6RateComment = FindViewById<SpecialTextView>(Resource.Id.usn6RateComment);
            usn15RateComment = FindViewById<SpecialTextView>(Resource.Id.usn15RateComment);
            // The rate comments get HTML text in Bind (FromHtml). LinkMovementMethod makes links
            // inside that text respond to taps.
            usn6RateComment.MovementMethod = LinkMovementMethod.Instance;
            usn15RateComment.MovementMethod = LinkMovementMethod.Instance;

            innLabeledEditText = FindViewById<LabeledNumberEditText>(Resource.Id.innEditText);
            innLabeledEditTextStub = FindViewById(Resource.Id.innEditTextStub);
            // Registers this activity as the context menu creator for the stub, so
            // OnCreateContextMenu and OnContextItemSelected below handle its long press.
            innLabeledEditTextStub.SetOnCreateContextMenuListener(this);
            kppLabeledEditText = FindViewById<LabeledNumberEditText>(Resource.Id.kppEditText);
            okpoLabeledEditText = FindViewById<LabeledNumberEditText>(Resource.Id.okpoEditText);
            ogrnLabeledEditText = FindViewById<LabeledNumberEditText>(Resource.Id.ogrnEditText);

            // Only these four number fields get RequestFocusOnChangeText set to false; the other
            // labeled fields keep whatever the control sets by default.
            innLabeledEditText.RequestFocusOnChangeText = false;
            kppLabeledEditText.RequestFocusOnChangeText = false;
            okpoLabeledEditText.RequestFocusOnChangeText = false;
            ogrnLabeledEditText.RequestFocusOnChangeText = false;

            setUsnForULLabeledArrowButton = FindViewById<LabeledArrowButton>(Resource.Id.setUsnForULLabeledArrowButton);
            warningTextBlock = FindViewById(Resource.Id.warningTextBlock);
            warningTextView = FindViewById<SpecialTextView>(Resource.Id.warningTextView);

            surnameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.surnameEditText);
            nameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.nameEditText);
            patronymicLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.patronymicEditText);

            organizationFullNameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.organizationFullNameEditText);

            businessAddressLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.businessAddressEditText);
            phoneLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.phoneEditText);

            ulBlock = FindViewById(Resource.Id.ulBlock);

            bossSurnameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.bossSurnameEditText);
            bossNameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.bossNameEditText);
            bossPatronymicLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.bossPatronymicEditText);

            accountantSurnameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.accountantSurnameEditText);
            accountantNameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.accountantNameEditText);
            accountantPatronymicLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.accountantPatronymicEditText);

            postOfTheBossLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.postOfTheBossEditText);

            taxBlockTitle = FindViewById(Resource.Id.taxBlockTitle);

            // Runs after each global layout pass until the first one in which the tax title has a
            // nonzero Top. A Top of 0 is treated as not yet laid out, and the listener simply
            // waits for the next pass.
            void LayoutListener(object sender, EventArgs e)
            {
                if (taxBlockTitle.Top == 0)
                    return;
                // The screen scrolls to the tax block only when it was opened in SetUsn mode and
                // the title is actually shown. When the title is hidden there is no meaningful
                // target.
                if (Model.CurrentInputMode == EditRequisitesViewModel.InputMode.SetUsn && taxBlockTitle.Visibility == ViewStates.Visible)
                    mainScrollView.SmoothScrollTo(0, taxBlockTitle.Top);
                // Removes itself, so the scroll and the mode reset happen at most once. Resetting
                // to Default afterwards keeps later code from seeing SetUsn again.
                taxBlockTitle.ViewTreeObserver.GlobalLayout -= LayoutListener;
                Model.CurrentInputMode = EditRequisitesViewModel.InputMode.Default;
            }
            taxBlockTitle.ViewTreeObserver.GlobalLayout += LayoutListener;

            // Example: for an organization that IsIp reports as IP, the INN accepts 12 digits; for
            // any other organization, 10.
            bool isIp = OrganizationHelpers.IsIp(organizationRepository.Get());
            innLabeledEditText.SetMaxLength(isIp ? 12 : 10);
        }

        /// <summary>
        /// Adds the copy entry each time the menu is built, then lets the base class add its own
        /// entries.
        /// </summary>
        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            menu.Add(0, CopyInnMenuItemId, 0, "Скопировать");
            base.OnCreateContextMenu(menu, v, menuInfo);
        }

        /// <summary>
        /// Consumes only the copy entry (returning true stops further handling); any other item
        /// goes to the base implementation.
        /// </summary>
        public override bool OnContextItemSelected(IMenuItem item)
        {
            if (item.ItemId == CopyInnMenuItemId)
            {
                Model.CopyInnToClipboard();
                return true;
            }
            return base.OnContextItemSelected(item);
        }

        /// <summary>
        /// Declares every view-to-model link in one place. TrimZeros is set first, before the rate
        /// editors receive their bound values.
        /// </summary>
        public override void Bind(ModelBinder binder)
        {
            usn6DecimalEditText.TrimZeros = true;
            usn15DecimalEditText.TrimZeros = true;

            binder.Bind(() => warningTextBlock.Visibility, () => Model.ShowWarningText.ToVisible());
            binder.Bind(() => warningTextView.Text, () => Model.WarningText);

            binder.Bind(() => registrationDateLabeledEditText.Text, () => Model.RegistrationDate);
            binder.Bind(() => registrationDateLabeledEditText.Hint, () => Model.RegistrationDateHint);
            binder.Bind(() => registrationDateLabeledEditText.Enabled, () => !Model.RegistrationDateLocked);
            // BindAction subscribes Model.ChangeDate to the date field's click. The field is
            // disabled while RegistrationDateLocked is true.
            binder.BindAction(registrationDateLabeledEditText.OnClick(), () => Model.ChangeDate());
            binder.Bind(() => hasEmployeesSwitch.Checked, () => Model.HasEmployees);
            binder.Bind(() => emploeesConfigView.Visibility, () => Model.IsIp.ToVisible());

            binder.Bind(() => patentSwitch.Checked, () => Model.Patent);
            binder.Bind(() => patentSwitch.Visibility, () => Model.ShowPatent.ToVisible());
            binder.Bind(() => patentSwitchWarningTextView.Visibility, () => Model.ShowPatentWarning.ToVisible());

            binder.Bind(() => envdSwitch.Checked, () => Model.Envd);
            binder.Bind(() => envdSwitch.Visibility, () => Model.ShowEnvd.ToVisible());

            binder.Bind(() => usnSwitch.Checked, () => Model.Usn);
            binder.Bind(() => usnSwitch.Visibility, () => Model.ShowUsnCheckbox.ToVisible());

            // The whole USN configuration area follows the Usn flag, while the individual rate
            // editors inside it have their own Show flags.
            binder.Bind(() => usnConfigView.Visibility, () => Model.Usn.ToVisible());
            binder.Bind(() => usn6RadioButton.Checked, () => Model.Usn6);
            binder.Bind(() => usn15RadioButton.Checked, () => Model.Usn15);
            binder.Bind(() => usn6DecimalEditText.Visibility, () => Model.ShowUsn6ValueEditor.ToVisible());
            binder.Bind(() => usn15DecimalEditText.Visibility, () => Model.ShowUsn15ValueEditor.ToVisible());

            // Both rate editors read the same UsnTaxRate, so switching between the 6 and 15
            // options shows the same stored value in whichever editor is visible.
            binder.Bind(() => usn6DecimalEditText.Sum, () => Model.UsnTaxRate);
            binder.Bind(() => usn15DecimalEditText.Sum, () => Model.UsnTaxRate);

            binder.Bind(() => taxBlockTitle.Visibility, () => Model.ShowTaxBlockTitleForAndroid.ToVisible());

            // The first lambda subscribes the handler to Model.OnResetUsnTaxRate. The handler
            // writes the value straight into both editors, so a reset from the model reaches them
            // even outside the normal property binding.
            binder.BindAction<decimal?>
                (
                    action => Model.OnResetUsnTaxRate += action,
                    (decimal? v) =>
                    {
                        usn6DecimalEditText.Sum = v;
                        usn15DecimalEditText.Sum = v;
                    }
                );
            // Either rate editor losing focus runs the same model method, so the model does not
            // need to know which one was edited.
            binder.BindAction(usn15DecimalEditText.OnAfterLostFocus(), () => Model.OnUsnEditTextLostFocus());
            binder.BindAction(usn6DecimalEditText.OnAfterLostFocus(), () => Model.OnUsnEditTextLostFocus());


            binder.Bind(() => innLabeledEditText.Text, () => Model.Organization.Inn);
            // Bound to the private InnLabeledEditTextEnabled property rather than the control's
            // Enabled, so the stub's visibility flips together with the enabled state.
            binder.Bind(() => InnLabeledEditTextEnabled, () => Model.InnChangeEnabled);

            binder.Bind(() => kppLabeledEditText.Text, () => Model.Organization.Kpp);
            // Uses Invisible rather than Gone for non-UL organizations, so the KPP view keeps its
            // place in the layout while hidden.
            binder.Bind(() => kppLabeledEditText.Visibility, () => Model.IsUl ? ViewStates.Visible : ViewStates.Invisible);

            binder.Bind(() => okpoLabeledEditText.Text, () => Model.Organization.Okpo);


            binder.Bind(() => surnameLabeledEditText.Text, () => Model.Organization.Surname);
            binder.Bind(() => surnameLabeledEditText.WarningText, () => Model.SurnameWarning);
            // The surname field has two lost-focus handlers: this one, and the TrimAllTextFields
            // one further down.
            binder.BindAction(surnameLabeledEditText.OnAfterLostFocus(), () => Model.OnSurnameUnfocus());
            binder.Bind(() => surnameLabeledEditText.IsVisible, () => Model.IsIp);

            binder.Bind(() => nameLabeledEditText.Text, () => Model.Organization.Name);
            binder.Bind(() => nameLabeledEditText.IsVisible, () => Model.IsIp);

            binder.Bind(() => patronymicLabeledEditText.Text, () => Model.Organization.Patronymic);
            binder.Bind(() => patronymicLabeledEditText.IsVisible, () => Model.IsIp);

            binder.Bind(() => organizationFullNameLabeledEditText.Text, () => Model.Organization.OrganizationFullName);
            binder.Bind(() => organizationFullNameLabeledEditText.IsVisible, () => Model.IsUl);

            // The OGRN field's hint switches between two labels depending on IsIp, while its text
            // always comes from the same Organization.Ogrn property.
            binder.Bind(() => ogrnLabeledEditText.Hint, () => Model.IsIp ? "ОГРНИП" : "ОГРН");
            binder.Bind(() => ogrnLabeledEditText.Text, () => Model.Organization.Ogrn);

            binder.Bind(() => businessAddressLabeledEditText.Text, () => Model.Organization.BusinessAddress);
            binder.Bind(() => phoneLabeledEditText.Text, () => Model.Organization.Phone);
            binder.Bind(() => postOfTheBossLabeledEditText.Text, () => Model.Organization.PostOfTheBoss);

            binder.Bind(() => ulBlock.Visibility, () => Model.IsUl.ToVisible());

            binder.Bind(() => bossSurnameLabeledEditText.Text, () => Model.Organization.BossSurname);
            binder.Bind(() => bossNameLabeledEditText.Text, () => Model.Organization.BossName);
            binder.Bind(() => bossPatronymicLabeledEditText.Text, () => Model.Organization.BossPatronymic);

            binder.Bind(() => accountantSurnameLabeledEditText.Text, () => Model.Organization.AccountantSurname);
            binder.Bind(() => accountantNameLabeledEditText.Text, () => Model.Organization.AccountantName);
            binder.Bind(() => accountantPatronymicLabeledEditText.Text, () => Model.Organization.AccountantPatronymic);

            // Both comment views show the same model text parsed as HTML. Each one is visible only
            // while its own rate option is selected.
            binder.Bind(() => usn6RateComment.TextFormatted, () => Model.UsnRateCommentTextAndroid.FromHtml(true));
            binder.Bind(() => usn6RateComment.IsVisible, () => Model.Usn6);
            binder.Bind(() => usn15RateComment.TextFormatted, () => Model.UsnRateCommentTextAndroid.FromHtml(true));
            binder.Bind(() => usn15RateComment.IsVisible, () => Model.Usn15);

            binder.Bind(() => setUsnForULLabeledArrowButton.Visibility, () => Model.ShowUsnSelectorForUL.ToVisible());

            // A tap on either rate comment opens the same requisites configuration flow.
            binder.BindAction(usn6RateComment.OnClick(), () => Model.GoToConfigurationOfRequisites());
            binder.BindAction(usn15RateComment.OnClick(), () => Model.GoToConfigurationOfRequisites());

            // Every free-text field runs TrimAllTextFields when it loses focus. The trim covers
            // all fields at once, so trimming does not depend on which field was left.
            binder.BindAction(organizationFullNameLabeledEditText.OnAfterLostFocus(), () => Model.TrimAllTextFields());
            binder.BindAction(businessAddressLabeledEditText.OnAfterLostFocus(), () => Model.TrimAllTextFields());
            binder.BindAction(phoneLabeledEditText.OnAfterLostFocus(), () => Model.TrimAllTextFields());

            binder.BindAction(surnameLabeledEditText.OnAfterLostFocus(), () => Model.TrimAllTextFields());
            binder.BindAction(nameLabeledEditText.OnAfterLostFocus(), () => Model.TrimAllTextFields());
            binder.BindAction(patronymicLabeledEditText.OnAfterLostFocus(), () => Model.TrimAllTextFields());

            binder.BindAction(postOfTheBossLabeledEditText.OnAfterLostFocus(), () => Model.TrimAllTextFields());

            binder.BindAction(bossSurnameLabeledEditText.OnAfterLostFocus(), () => Model.TrimAllTextFields());
            binder.BindAction(bossNameLabeledEditText.OnAfterLostFocus(), () => Model.TrimAllTextFields());
            binder.BindAction(bossPatronymicLabeledEditText.OnAfterLostFocus(), () => Model.TrimAllTextFields());

            binder.BindAction(accountantSurnameLabeledEditText.OnAfterLostFocus(), () => Model.TrimAllTextFields());
            binder.BindAction(accountantNameLabeledEditText.OnAfterLostFocus(), () => Model.TrimAllTextFields());
            binder.BindAction(accountantPatronymicLabeledEditText.OnAfterLostFocus(), () => Model.TrimAllTextFields());
            
            
            binder.BindAction(setUsnForULLabeledArrowButton.OnClick(), () => Model.ChangeUsnType());

            // Connects the toolbar save action to Model.Save. OnOptionsItemSelected raises
            // OnSaveClick, and this subscription is what turns it into a save.
            binder.BindAction(action => OnSaveClick += action, () => Model.Save());

            // Subscribed directly on the model's validation object rather than through the binder.
            // Each new error list replaces the one shown, and a non-empty list jumps the scroll
            // view to the top where errorView is. An empty list is still assigned but causes no
            // scroll.
            Model.validation.updateErrorList += list =>
            {
                errorView.Errors = list;
                if (list.Any())
                    mainScrollView.ScrollTo(0, 0);
            };
        }

        /// <summary>
        /// Binding target that keeps the INN edit text and its stub in step. When the edit text is
        /// enabled the stub is Gone, and when it is disabled the stub is Visible.
        /// </summary>
        private bool InnLabeledEditTextEnabled
        {
            get => innLabeledEditText.Enabled;
            set
            {
                innLabeledEditText.Enabled = value;
                innLabeledEditTextStub.Visibility = value ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Handles only the save action id by raising OnSaveClick; any other item falls through to
        /// the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.actionSave)
            {
                OnSaveClick();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Inflates the save menu and returns true so the menu is shown.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.save, menu);
            return true;
        }
    }
}
