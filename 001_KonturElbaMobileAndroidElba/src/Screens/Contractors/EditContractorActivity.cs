/*
 * Edits a contractor's details: name, addresses, site, signatory, registration numbers,
 * representative and passport data. When the model asks for them, it also shows a first-contact
 * block and a duplicate warning. OnActivityCreate finds the views, Bind ties them to the view
 * model and keeps the binder in a field, and OnResume uses that binder to revalidate. Saving
 * starts from the toolbar save item, which raises OnSaveClick; Bind wires that event to
 * Model.Save. Validation results come back through the error-list event of Model.validation and
 * are shown in the error view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Android.App;
using Android.Content.PM;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors
{
    [Kontur.Elba.Mobile.AndroidElba.UI.Styles.InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class EditContractorActivity : BaseElbaActivity<EditContractorViewModel>
    {
        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_edit_contractor;
        }

        protected override void OnActivityCreate()
        {
            // errorView and mainScrollView are used later only by the validation error handler
            // that Bind registers.
            errorView = FindViewById<ErrorView>(Resource.Id.errorView);
            mainScrollView = FindViewById<NestedScrollView>(Resource.Id.mainScrollView);
            nameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.nameLabeledEditText);
            shortNameFullNameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.shortNameFullNameLabeledEditText);
            addressLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.addressLabeledEditText);
            postAddressLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.postAddressLabeledEditText);
            siteLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.siteLabeledEditText);
            fioForSignatureLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.fioForSignatureLabeledEditText);
            innLabeledEditText = FindViewById<LabeledNumberEditText>(Resource.Id.innLabeledEditText);
            ogrnLabeledEditText = FindViewById<LabeledNumberEditText>(Resource.Id.ogrnLabeledEditText);
            kppLabeledEditText = FindViewById<LabeledNumberEditText>(Resource.Id.kppLabeledEditText);
            okpoLabeledEditText = FindViewById<LabeledNumberEditText>(Resource.Id.okpoLabeledEditText);
            representativeNameGenitiveLabeledEditText =
                FindViewById<LabeledEditText>(Resource.Id.representativeNameGenitiveLabeledEditText);
            passportDataLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.passportDataLabeledEditText);
            equalAddressesSwitch = FindViewById<SwitchCompat>(Resource.Id.equalAddressesSwitch);
            newContractorContactLayout = FindViewById<LinearLayout>(Resource.Id.newContractorContactLayout);
            newContractorRepresentativeNameLabeledEditText = FindViewById<LabeledEditText>(Resource.Id
                .newContractorRepresentativeNameLabeledEditText);
            newContractorRepresentativePostLabeledEditText = FindViewById<LabeledEditText>(Resource.Id
                .newContractorRepresentativePostLabeledEditText);
            newContractorPhoneLabeledEditText =
                FindViewById<LabeledEditText>(Resource.Id.newContractorPhoneLabeledEditText);
            newContractorEmailLabeledEditText =
                FindViewById<LabeledEditText>(Resource.Id.newContractorEmailLabeledEditText);
            duplicateContractorWarningBlock = FindViewById<LinearLayout>(Resource.Id.duplicateContractorWarningBlock);
            duplicateContractorWarningTextView =
                FindViewById<SpecialTextView>(Resource.Id.duplicateContractorWarningTextView);
            // The font is applied once here; bindings later change only the warning's text and
            // visibility.
            FontHelpers.SetRobotoLight(duplicateContractorWarningTextView);
        }

        public override void Bind(ModelBinder binder)
        {
            // Kept so OnResume can call ValidateAll, which means OnResume relies on Bind having
            // run.
            this.binder = binder;
            // Only the name binds to Model.Name; the other contractor text fields bind straight to
            // properties of Model.Contractor.
            binder.Bind(() => nameLabeledEditText.Text, () => Model.Name);
            binder.Bind(() => shortNameFullNameLabeledEditText.Text, () => Model.Contractor.ShortName);
            binder.Bind(() => addressLabeledEditText.Text, () => Model.Contractor.Address);
            binder.Bind(() => postAddressLabeledEditText.Text, () => Model.Contractor.PostAddress);
            // The post address field is shown only while MultipleAddresses is true, and
            // equalAddressesSwitch next to it edits Contractor.EqualAddresses.
            binder.Bind(() => postAddressLabeledEditText.Visibility, () => Model.MultipleAddresses.ToVisible());
            binder.Bind(() => equalAddressesSwitch.Checked, () => Model.Contractor.EqualAddresses);
            binder.Bind(() => siteLabeledEditText.Text, () => Model.Contractor.Site);
            binder.Bind(() => fioForSignatureLabeledEditText.Text, () => Model.Contractor.FioForSignature);
            binder.Bind(() => innLabeledEditText.Text, () => Model.Contractor.Inn);
            binder.Bind(() => ogrnLabeledEditText.Text, () => Model.Contractor.Ogrn);
            binder.Bind(() => kppLabeledEditText.Text, () => Model.Contractor.Kpp);
            binder.Bind(() => okpoLabeledEditText.Text, () => Model.Contractor.Okpo);
            binder.Bind(() => representativeNameGenitiveLabeledEditText.Text,
                () => Model.Contractor.RepresentativeNameGenitive);
            binder.Bind(() => passportDataLabeledEditText.Text,
                () => Model.Contractor.PassportData);
            binder.Bind(() => newContractorContactLayout.Visibility,
                () => Model.ShowNewContractorFirstContactEditBox.ToVisible());
            // The warning's visibility and its text are bound separately, so the model decides on
            // every scatter both whether it shows and what it says.
            binder.Bind(() => duplicateContractorWarningBlock.Visibility, () => Model.ShowNewContractorDuplicateWarning.ToVisible());
            binder.Bind(() => duplicateContractorWarningTextView.Text, () => Model.NewContractorDuplicateWarningText);
            // The contact fields are bound only if the flag is true when Bind runs. If
            // ShowNewContractorFirstContactEditBox becomes true later, the block's visibility
            // follows it, but these four fields stay unbound until Bind runs again.
            if (Model.ShowNewContractorFirstContactEditBox)
            {
                binder.Bind(() => newContractorRepresentativeNameLabeledEditText.Text,
                    () => Model.NewContractorFirstContact.Name);
                binder.Bind(() => newContractorRepresentativePostLabeledEditText.Text,
                    () => Model.NewContractorFirstContact.RepresentativePost);
                binder.Bind(() => newContractorPhoneLabeledEditText.Text,
                    () => Model.NewContractorFirstContact.Phone);
                binder.Bind(() => newContractorEmailLabeledEditText.Text,
                    () => Model.NewContractorFirstContact.Email);
            }
            // Runs the model's handler each time the short name field loses focus, not on every
            // keystroke.
            binder.BindAction(shortNameFullNameLabeledEditText.OnAfterLostFocus(), Model.OnAfterShortTextLostFocus);
            // Model.Save is added to OnSaveClick because the toolbar item has no view event of its
            // own to bind.
            binder.BindAction(action => { OnSaveClick += action; }, () => Model.Save());
            // Each new error list is shown, then all bindings are scattered again once the action
            // that validated is over, so Save stores and validates the contractor as it trimmed it.
            // On any error the scroll view jumps to the top where the error view is. An empty list
            // clears the errors and leaves the scroll position as it is.
            Model.validation.@updateErrorList += (List<string> list) =>
            {
                errorView.Errors = list;
                binder.ScatterOnUiThread();
                if (list.Any())
                    mainScrollView.ScrollTo(0, 0);
            };
        }

        /// <summary>
        /// Starts with an empty handler so OnOptionsItemSelected can raise it without a null check.
        /// </summary>
        public event Action OnSaveClick = () => { };

        protected override void OnResume()
        {
            base.OnResume();
            // On return to the screen, ValidateAll runs only when RevalidateIfNeed returns true;
            // otherwise the shown errors are left as they are.
            if (Model.RevalidateIfNeed())
                binder.ValidateAll();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the save item is handled here; every other item goes to the base
            // implementation.
            if (item.ItemId == Resource.Id.save)
            {
                OnSaveClick();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Kontur.Elba.Mobile.AndroidElba.Resource.Menu.common, menu);
            // The save title comes from Model.SaveButtonText, so this reads Model, and the menu
            // must be created after the model is set.
            menu.FindItem(Resource.Id.save).SetTitle(Model.SaveButtonText);
            return true;
        }

        /// <summary>
        /// View fields are filled in OnActivityCreate and must be set before Bind, which calls
        /// OnAfterLostFocus() on one of them at once. The error handler reads errorView and
        /// mainScrollView whenever it fires.
        /// </summary>
        private ErrorView errorView;
        private NestedScrollView mainScrollView;
        private LabeledEditText nameLabeledEditText;
        private LabeledEditText shortNameFullNameLabeledEditText;
        private LabeledEditText addressLabeledEditText;
        private LabeledEditText postAddressLabeledEditText;
        private LabeledEditText siteLabeledEditText;
        private LabeledEditText fioForSignatureLabeledEditText;
        private LabeledNumberEditText innLabeledEditText;
        private LabeledNumberEditText ogrnLabeledEditText;
        private LabeledNumberEditText kppLabeledEditText;
        private LabeledNumberEditText okpoLabeledEditText;
        private LabeledEditText representativeNameGenitiveLabeledEditText;
        private LabeledEditText passportDataLabeledEditText;
        private SwitchCompat equalAddressesSwitch;
        private LinearLayout newContractorContactLayout;
        private LabeledEditText newContractorRepresentativeNameLabeledEditText;
        private LabeledEditText newContractorRepresentativePostLabeledEditText;
        private LabeledEditText newContractorPhoneLabeledEditText;
        private LabeledEditText newContractorEmailLabeledEditText;
        private LinearLayout duplicateContractorWarningBlock;
        private SpecialTextView duplicateContractorWarningTextView;
        /// <summary>
        /// Null until Bind stores it. Only OnResume reads this field; the error handler captures
        /// Bind's own parameter instead.
        /// </summary>
        private ModelBinder binder;
    }
}
