/*
 * Edits one contractor contact and saves it through EditContractorContactViewModel.
 * OnActivityCreate finds the views, and Bind ties the four edit fields to the model's contact.
 * Bind also routes the save menu item through OnSaveClick to SaveContact and keeps that item
 * enabled only while AnyTextFieldIsFilled holds. The binding may set the enabled state before
 * Android builds the options menu, so the state is held in saveButtonEnabled until
 * OnCreateOptionsMenu creates the item. Validation errors arrive through the model's
 * updateErrorList event and are shown in errorView.
 */
namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors
{
    using Android.App;
    using Android.Content.PM;
    using Android.Support.V4.Widget;
    using Android.Views;
    using Android.Widget;
    using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
    using Kontur.Elba.Mobile.AndroidElba.UI;
    using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
    using Kontur.Elba.Mobile.Core.Business.Contractors;
    using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
    using System;
    using System.Linq;

    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class EditContractorContactActivity : BaseElbaActivity<EditContractorContactViewModel>
    {
        private ErrorView errorView;

        private NestedScrollView mainScrollView;
        private LabeledEditText nameLabeledEditText;
        private LabeledEditText representativePostLabeledEditText;
        private LabeledEditText phoneLabeledEditText;
        private LabeledEditText emailLabeledEditText;

        private IMenuItem saveMenu;
        private bool saveButtonEnabled;

        /// <summary>
        /// The empty initial handler lets OnOptionsItemSelected raise the event without a null
        /// check, even before Bind subscribes SaveContact.
        /// </summary>
        public event Action OnSaveClick = delegate { };

        protected override void OnActivityCreate()
        {
            this.errorView = this.FindViewById<ErrorView>(Resource.Id.errors);
            this.mainScrollView = this.FindViewById<NestedScrollView>(Resource.Id.mainScrollView);
            this.nameLabeledEditText = this.FindViewById<LabeledEditText>(Resource.Id.nameLabeledEditText);
            this.representativePostLabeledEditText = this.FindViewById<LabeledEditText>(Resource.Id.representativePostLabeledEditText);
            this.phoneLabeledEditText = this.FindViewById<LabeledEditText>(Resource.Id.phoneLabeledEditText);
            this.emailLabeledEditText = this.FindViewById<LabeledEditText>(Resource.Id.emailLabeledEditText);
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.ActivityEditContractorContact;
        }

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => this.nameLabeledEditText.Text, () => this.Model.Contact.Name);
            binder.Bind(() => this.representativePostLabeledEditText.Text, () => this.Model.Contact.RepresentativePost);
            binder.Bind(() => this.phoneLabeledEditText.Text, () => this.Model.Contact.Phone);
            binder.Bind(() => this.emailLabeledEditText.Text, () => this.Model.Contact.Email);

            binder.BindAction(action => this.OnSaveClick += action, () => this.Model.SaveContact());

            // This drives the save item through SaveButtonIsEnabled: while no field holds text the
            // item is disabled, so it cannot be tapped to save an empty contact.
            binder.Bind(() => this.SaveButtonIsEnabled, () => this.Model.AnyTextFieldIsFilled);

            // This handler is attached to the model directly rather than through the binder. Each
            // call replaces the errors on screen; a non-empty list also scrolls the form back to
            // its top, while an empty list only clears the errors.
            this.Model.validation.updateErrorList += errors =>
            {
                this.errorView.Errors = errors;
                if (errors.Any())
                {
                    this.mainScrollView.ScrollTo(0, 0);
                }
            };
        }

        /// <summary>
        /// Before the menu exists the last value that is set is kept, and OnCreateOptionsMenu
        /// applies it.
        /// </summary>
        private bool SaveButtonIsEnabled
        {
            get { return this.saveMenu?.IsEnabled ?? this.saveButtonEnabled; }
            set
            {
                this.saveButtonEnabled = value;
                if (this.saveMenu != null)
                {
                    this.saveMenu.SetEnabled(value);
                }
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.SaveMenu, menu);
            this.saveMenu = menu.FindItem(Resource.Id.menuSave);
            // The item's caption comes from the model's SaveButtonText rather than from the menu
            // resource.
            this.saveMenu.SetTitle(this.Model.SaveButtonText);
            // Takes the last value from the binding, disabled until one is set.
            this.saveMenu.SetEnabled(this.saveButtonEnabled);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Any item other than save goes to the base activity.
            if (item.ItemId == Resource.Id.menuSave)
            {
                this.OnSaveClick();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
