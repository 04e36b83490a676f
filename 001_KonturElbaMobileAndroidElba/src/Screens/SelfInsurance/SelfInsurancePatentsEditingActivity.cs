/*
 * Hosts the screen for adding, editing or deleting a self-insurance patent. OnActivityCreate looks
 * up the views, then Bind ties each one to SelfInsurancePatentsEditingViewModel, and
 * Model.EditingMode decides which fields are visible. The Save item lives in the options menu,
 * which may be built before or after Bind, so its enabled state goes through SaveButtonIsEnabled
 * and the saveButtonIsEnabled field, which both paths read. Tapping Save raises OnSaveClick, and
 * Bind attaches Model.Save to that event; validation errors from the model fill the error view and
 * scroll the page to the top.
 */
using System;
using System.Linq;
using Android.Content.PM;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
namespace Kontur.Elba.Mobile.AndroidElba.Screens.SelfInsurance
{
    /// <summary>
    /// Handles orientation and screen-size changes itself instead of being recreated, and pans the
    /// window rather than resizing it when the soft keyboard opens.
    /// </summary>
    [InnerPageStyle]
    [Android.App.Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class SelfInsurancePatentsEditingActivity : BaseElbaActivity<SelfInsurancePatentsEditingViewModel>
    {
        private LabeledDecimalEditText taxBaseDecimalEditText;
        private LabeledNumberEditText taxPeriodLabeledNumberEditText;
        private LabeledEditText nameLabeledEditText;
        private QuasiEditLabeledArrowButton taxDatePeriodQuasiEditLabeledArrowButton;
        private Button deleteButton;
        private ErrorView errorView;
        private SpecialTextView taxDatePeriodSpecialTextView;
        private SpecialTextView orgCloseWarningTextView;
        private SpecialTextView nameSpecialTextView;
        private SpecialTextView periodSpecialTextView;
        private NestedScrollView mainScrollView;
        private IMenuItem saveMenu;
        /// <summary>
        /// Holds the last bound value for the Save item, so OnCreateOptionsMenu can apply it when
        /// the menu is created after binding.
        /// </summary>
        private bool saveButtonIsEnabled;

        protected override int GetLayoutId() => Resource.Layout.activity_patent_editing;

        protected override void OnActivityCreate()
        {
            taxDatePeriodQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.activityPatentEditing_etqSelectPeriod);
            taxBaseDecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.activityPatentEditing_let_taxBase);
            taxPeriodLabeledNumberEditText = FindViewById<LabeledNumberEditText>(Resource.Id.activityPatentEditing_letPeriod);
            nameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.activityPatentEditing_let_name);
            deleteButton = FindViewById<Button>(Resource.Id.activityNewOrganization_btn_delete);
            errorView = FindViewById<ErrorView>(Resource.Id.activityDdmE_err);
            taxDatePeriodSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.activityPatentEditing_tvTaxPeriod);
            orgCloseWarningTextView = FindViewById<SpecialTextView>(Resource.Id.activityPatentEditing_tvWarning);
            nameSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.activityPatentEditing_tvTitle);
            periodSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.activityPatentEditing_tvPeriod);
            taxBaseDecimalEditText.DefaultValidationMode = false;
        }

        /// <summary>
        /// The setter renders the value as HTML with links, but the getter returns the displayed
        /// text, so a value read back need not equal the string that was set.
        /// </summary>
        public string TaxPeriodTooltip
        {
            get => taxDatePeriodSpecialTextView.Text;
            set => taxDatePeriodSpecialTextView.SetHtmlWithLinks(value);
        }

        public override void Bind(ModelBinder binder)
        {
            // Visibility follows EditingMode. Add shows the name field and the period picker, and
            // Edit shows the tax period number field. Delete shows the read-only name and period,
            // plus the closing warning when ShowOrgClosingWarning is set. The period tooltip shows
            // in every mode except Delete.
            binder.Bind(() => nameLabeledEditText.Text,
                () => Model.Name);
            binder.Bind(() => nameLabeledEditText.Visibility,
                () => (Model.EditingMode == SelfInsurancePatentsEditingViewModel.PatentEditingMode.Add).ToVisible());
            binder.Bind(() => taxBaseDecimalEditText.Sum,
                () => Model.TaxBase);
            binder.Bind(() => taxBaseDecimalEditText.WarningText,
                () => Model.TaxBaseWarningText);
            binder.Bind(() => taxPeriodLabeledNumberEditText.Sum,
                () => Model.TaxPeriod);
            binder.Bind(() => taxPeriodLabeledNumberEditText.WarningText,
                () => Model.TaxPeriodWarningText);
            binder.Bind(() => taxPeriodLabeledNumberEditText.Visibility,
                () => (Model.EditingMode == SelfInsurancePatentsEditingViewModel.PatentEditingMode.Edit).ToVisible());
            binder.Bind(() => TaxPeriodTooltip,
                () => Model.TaxPeriodSubtitle);
            binder.Bind(() => taxDatePeriodSpecialTextView.Visibility,
                () => (Model.EditingMode != SelfInsurancePatentsEditingViewModel.PatentEditingMode.Delete).ToVisible());
            binder.Bind(() => orgCloseWarningTextView.Text, () => Model.OrgClosingWarningText);
            binder.Bind(() => orgCloseWarningTextView.Visibility,
                () => (Model.EditingMode == SelfInsurancePatentsEditingViewModel.PatentEditingMode.Delete && Model.ShowOrgClosingWarning).ToVisible());
            binder.Bind(() => nameSpecialTextView.Text,
                () => Model.Name);
            binder.Bind(() => nameSpecialTextView.Visibility,
                () => (Model.EditingMode == SelfInsurancePatentsEditingViewModel.PatentEditingMode.Delete).ToVisible());
            // The same TaxPeriod2020 HTML feeds the read-only period text in Delete mode and the
            // period picker in Add mode.
            binder.Bind(() => periodSpecialTextView.Html,
                () => Model.TaxPeriod2020);
            binder.Bind(() => periodSpecialTextView.Visibility,
                () => (Model.EditingMode == SelfInsurancePatentsEditingViewModel.PatentEditingMode.Delete).ToVisible());
            binder.Bind(() => taxDatePeriodQuasiEditLabeledArrowButton.Html,
                () => Model.TaxPeriod2020);
            binder.Bind(() => taxDatePeriodQuasiEditLabeledArrowButton.Visibility,
                () => (Model.EditingMode == SelfInsurancePatentsEditingViewModel.PatentEditingMode.Add).ToVisible());
            // Tapping the period picker calls Model.ChangeDatePeriod, and its warning shares
            // TaxPeriodWarningText with the number field.
            binder.BindAction(taxDatePeriodQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeDatePeriod());
            binder.Bind(
                () => taxDatePeriodQuasiEditLabeledArrowButton.WarningText,
                () => Model.TaxPeriodWarningText);
            binder.Bind(() => deleteButton.Visibility,
                () => Model.ShowDeleteButton.ToVisible());

            // Must be assigned before the error handler below can run, because that handler
            // scrolls this view.
            mainScrollView = FindViewById<NestedScrollView>(Resource.Id.activityNewOrganization_scroll);

            // Binds to the private property rather than the menu item, because the menu may not
            // exist yet.
            binder.Bind(() => SaveButtonIsEnabled,
                () => Model.SaveButtonIsEnabled);
            binder.BindAction(deleteButton.OnClick(), () => Model.Delete());

            // Model.Save joins the OnSaveClick event, which OnOptionsItemSelected raises for the
            // Save item.
            binder.BindAction(
                action => { OnSaveClick += action; },
                () => Model.Save());

            // An empty list clears the error view without scrolling. A non-empty list also scrolls
            // to the top so the errors come into view.
            Model.validation.updateErrorList += list =>
            {
                errorView.Errors = list;
                if (list.Any())
                {
                    mainScrollView.ScrollTo(0, 0);
                }
            };
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_save_button, menu);
            saveMenu = menu.FindItem(Resource.Id.menu_save);
            // The title is read from the model once, when the menu is built, and is not bound.
            saveMenu.SetTitle(Model.SaveButtonTitle);
            // Takes the last bound SaveButtonIsEnabled value, disabled until one is set.
            saveMenu.SetEnabled(saveButtonIsEnabled);
            return true;
        }

        private bool SaveButtonIsEnabled
        {
            set
            {
                saveButtonIsEnabled = value;
                saveMenu?.SetEnabled(value);
            }
            // While the menu is absent, reports the last value set, which the menu applies once
            // it is created.
            get => saveMenu?.IsEnabled ?? saveButtonIsEnabled;
        }

        /// <summary>
        /// Only the Save item is handled here; any other item falls through to the base class.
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
        /// Starts with an empty handler, so OnSaveClick() can be raised without a null check even
        /// before Bind has attached Model.Save.
        /// </summary>
        public event Action OnSaveClick = () =>
        {
        };
    }
}
