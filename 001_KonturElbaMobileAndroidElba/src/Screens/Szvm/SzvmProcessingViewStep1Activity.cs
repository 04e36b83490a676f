/*
 * Shows the first Szvm processing step. It presents a date, an employee count, the employee names
 * and a button that sends the report. LoadingInProgress swaps the progress block with the text
 * block and the change-employees link. Taps call Model.ChangeEmployers or Model.SendReport.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Szvm;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Szvm
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize)]
    public class SzvmProcessingViewStep1Activity : BaseElbaActivity<SzvmProcessingViewStep1Model>
    {
        private TextView textViewDateText;
        private TextView textViewCaption;
        private TextView textViewFios;
        private Button buttonGo;

        private View progressBarBlockWelcome;
        private View changeListOfEmployeesLink;
        private View textsBlock;

        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_szvm_step_one;
        }

        protected override void OnActivityCreate()
        {
            textViewDateText = FindViewById<TextView>(Resource.Id.textViewDateText);
            textViewCaption = FindViewById<TextView>(Resource.Id.textViewCaption);
            textViewFios = FindViewById<TextView>(Resource.Id.textViewFios);
            textsBlock = FindViewById(Resource.Id.textsBlock);
            progressBarBlockWelcome = FindViewById(Resource.Id.progressBarBlockWelcome);
            changeListOfEmployeesLink = FindViewById(Resource.Id.changeListOfEmployeesLink);
            // Every view found here is used by Bind, so this must run before binding.
            buttonGo = FindViewById<Button>(Resource.Id.buttonGo);
        }

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => textViewDateText.Text, () => Model.DateText);
            binder.Bind(() => textViewCaption.Text, () => Model.EmployersCountText);
            binder.Bind(() => textViewFios.Text, () => Model.EmployersText);
            // GoToNextButtonEnabled drives the button's visibility, not its Enabled state.
            binder.Bind(() => buttonGo.Visibility, () => Model.GoToNextButtonEnabled.ToVisible());
            // The progress block and the text block get opposite values of the same flag. When
            // LoadingInProgress is true, only the progress is shown, and when it is false, the
            // texts and the link are shown.
            binder.Bind(() => progressBarBlockWelcome.Visibility, () => Model.LoadingInProgress.ToVisible());
            binder.Bind(() => textsBlock.Visibility, () => (!Model.LoadingInProgress).ToVisible());
            // The link is tied to loading rather than to the button flag, so it can be shown while
            // the send button is not.
            binder.Bind(() => changeListOfEmployeesLink.Visibility, () => (!Model.LoadingInProgress).ToVisible());

            binder.BindAction(changeListOfEmployeesLink.OnClick(), () => Model.ChangeEmployers());
            binder.BindAction(buttonGo.OnClick(), () => Model.SendReport());
        }
    }
}
