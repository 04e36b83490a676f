/*
 * Shows the outcome of activating a bonus for a new organization. It picks one of three status
 * images from the model's MobileBonusActivationResult and fills the title and the HTML description
 * from the model. It also shows either a normal or a failure button, each controlled by its own
 * model flag. Both buttons close the screen, and tapping the description opens the chat. The views
 * are found in OnActivityCreate, and the result setter relies on them.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{

    [NavigationBarHidden]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class NewOrganizationBonusResultActivity : BaseElbaActivity<NewOrganizationBonusResultViewModel>
    {
        private SpecialTextView titleTextView;
        private SpecialTextView textTextView;
        private Button mainButton;
        private Button secondButton;

        private View ipFirstYearPremiumImage;
        private View trialImage;
        private View failImage;

        /// <summary>
        /// Backing value for result. It is only written through the setter, so the images stay in
        /// step with it.
        /// </summary>
        private MobileBonusActivationResult? _result;

        /// <summary>
        /// Setting the result shows only the image that matches it and hides the others. For
        /// example, Fail shows failImage and hides the premium and trial images, while null hides
        /// all three.
        /// </summary>
        private MobileBonusActivationResult? result
        {
            get => _result;
            // The setter touches the image views, so it must not run before OnActivityCreate has
            // found them.
            set
            {
                ipFirstYearPremiumImage.Visibility =
                    (value == MobileBonusActivationResult.CreateIpFirstYearPremium).ToVisible();
                trialImage.Visibility =
                    (value == MobileBonusActivationResult.ActivateTrial).ToVisible();
                failImage.Visibility =
                    (value == MobileBonusActivationResult.Fail).ToVisible();
                _result = value;
            }
        }

        protected override int GetLayoutId() => Resource.Layout.activity_new_organization_bonus_result;

        protected override void OnActivityCreate()
        {
            ipFirstYearPremiumImage = FindViewById(Resource.Id.circleStatusImageView);
            trialImage = FindViewById(Resource.Id.trialStatusImageView);
            failImage = FindViewById(Resource.Id.errorStatusImageView);
            titleTextView = FindViewById<SpecialTextView>(Resource.Id.titleTextView);
            titleTextView.SetRobotoMedium();
            textTextView = FindViewById<SpecialTextView>(Resource.Id.textTextView);
            mainButton = FindViewById<Button>(Resource.Id.mainButton);
            secondButton = FindViewById<Button>(Resource.Id.secondButton);
        }

        public override void Bind(ModelBinder binder)
        {
            // The binding targets the private property, so each model result change runs the
            // setter and switches the images.
            binder.Bind(() => result, () => Model.Result);
            binder.Bind(() => titleTextView.Text, () => Model.TextTitle);
            binder.Bind(() => textTextView.Html, () => Model.TextDescription);
            // The normal and failure buttons each follow their own model flag.
            binder.Bind(() => mainButton.Visibility, () => Model.ShowNormalButton.ToVisible());
            binder.Bind(() => secondButton.Visibility, () => Model.ShowFailButton.ToVisible());
            // Both buttons end in the same call and close the screen.
            binder.BindAction(mainButton.OnClick(), () => Model.CloseScreen());
            binder.BindAction(secondButton.OnClick(), () => Model.CloseScreen());
            // Tapping the description text opens the chat.
            binder.BindAction(textTextView.OnClick(), () => Model.GoToChat());
        }
    }
}
