/*
 * Shows a screen with two buttons whose taps go to
 * SelfInsurancePromisedContributionsWelcomeViewModel. OnActivityCreate looks up both buttons from
 * the layout, and Bind, which needs those fields, connects their taps to the model.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SelfInsurance {
    [NavigationBarWhite]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class SelfInsurancePromisedContributionsWelcomeActivity : BaseElbaActivity<SelfInsurancePromisedContributionsWelcomeViewModel>{
        private Button createPaymentsButton;
        private Button didNotPayButton;

        protected override int GetLayoutId() {
            return Resource.Layout.SelfInsurancePromisedContributionsWelcome;
        }

        protected override void OnActivityCreate() {
            createPaymentsButton = FindViewById<Button>(Resource.Id.CreatePaymentsButton);
            didNotPayButton = FindViewById<Button>(Resource.Id.CreateNoPaymentsButton);
        }

        /// <summary>
        /// One tap handler per button: the create button calls CreatePayments and the other calls
        /// DidNotPay, and the screen keeps no state of its own.
        /// </summary>
        public override void Bind(ModelBinder binder) {
            binder.BindAction(createPaymentsButton.OnClick(), () => Model.CreatePayments());
            binder.BindAction(didNotPayButton.OnClick(), () => Model.DidNotPay());
        }
    }
}
