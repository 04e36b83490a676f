/*
 * Screen that creates a contractor from an entered INN. Finishing input in the field and tapping
 * the save button both call Model.CreateContractor, while a second button switches to
 * Model.CreateManually. While Model.LoadingDataFromFocus is true, the field and both buttons are
 * disabled and the progress bar is shown. Validation errors from the model are pushed into the
 * ErrorView.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Android.Views.InputMethods;
using Android.Support.V4.View;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class CreateContractorFromFocusActivity : 
        BaseElbaActivity<CreateContractorFromFocusViewModel>
    {

        ErrorView errorView;
        LabeledNumberEditText innLabeledNumberEditText;
        View progressBar;
        Button saveButton;
        Button createManuallyButton;
        protected override int GetLayoutId()
        {
            return Resource.Layout.create_contractor_from_focus;
        }

        protected override void OnActivityCreate()
        {
            this.errorView = this.FindViewById<ErrorView>(Resource.Id.error_views);
            this.innLabeledNumberEditText = this.FindViewById<LabeledNumberEditText>(Resource.Id.inn_edit_text);
            this.innLabeledNumberEditText.RequestFocusOnChangeText = true;
            this.saveButton = FindViewById<Button>(Resource.Id.save_button);
            this.createManuallyButton = FindViewById<Button>(Resource.Id.create_manually_button);
            this.progressBar = this.FindViewById(Resource.Id.progressBar);
        }
        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => innLabeledNumberEditText.Text, () => Model.Inn);
            // Completing input in the INN field triggers the same CreateContractor call as the
            // save button.
            binder.BindAction(innLabeledNumberEditText.OnComplete(), () => Model.CreateContractor());
            binder.Bind(() => innLabeledNumberEditText.Enabled, () => Model.LoadingDataFromFocus == false);
            binder.Bind(() => progressBar.Visibility, () => Model.LoadingDataFromFocus.ToVisible());
            // Save needs both CanCreate and no load in progress. For example, CanCreate true while
            // loading gives a disabled button, and CanCreate true after loading gives an enabled
            // one.
            binder.Bind(() => saveButton.Enabled, () => Model.CanCreate && Model.LoadingDataFromFocus == false);
            binder.Bind(() => createManuallyButton.Enabled, () => Model.LoadingDataFromFocus == false);
            binder.BindAction(saveButton.OnClick(), () => Model.CreateContractor());
            binder.BindAction(createManuallyButton.OnClick(), () => Model.CreateManually());
            // Subscribes straight to the model's validation event, outside the binder. Each new
            // error list replaces errorView.Errors.
            Model.validation.updateErrorList += list => this.errorView.Errors = list;
        }
    }
}
