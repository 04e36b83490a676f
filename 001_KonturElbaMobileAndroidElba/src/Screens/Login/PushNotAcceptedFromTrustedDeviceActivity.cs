/*
 * Shows a screen with a single try-again button that calls the model's TryAgain. The screen has no
 * top toolbar divider, and its status bar is tinted with the push-login dim colour at creation.
 * OnActivityCreate must find the button before Bind wires its click.
 */
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
// ReSharper disable All
// ReSharper disable once CheckNamespace

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Login
{
    [NavigationBarHidden]
    [Android.App.Activity(
        WindowSoftInputMode = Android.Views.SoftInput.AdjustResize,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class PushNotAcceptedFromTrustedDeviceActivity : BaseElbaActivity<PushNotAcceptedFromTrustedDeviceViewModel>
    {
        private Android.Widget.Button tryAgainButton;

        /// <summary>
        /// Hides the top toolbar divider, as the other push-login screens that override this
        /// property do.
        /// </summary>
        protected override bool ShowTopToolbarDivider => false;

        protected override int GetLayoutId()
        {
            return Resource.Layout.PushNotAcceptedFromTrustedDevicePage;
        }

        protected override void OnActivityCreate()
        {
            this.tryAgainButton = this.FindViewById<Android.Widget.Button>(Resource.Id.tryAgainButton);
            var hiddenNavigationBarDimColorPushLoginColor = this.GetColorObjectCrossplatform(Resource.Color.hiddenNavigationBarDimColorPushLogin);
            // The colour is set once at creation, and nothing here restores it afterwards.
            this.Window.SetStatusBarColorCrossplatform(hiddenNavigationBarDimColorPushLoginColor);
        }

        public override void Bind(ModelBinder binder)
        {
            binder.BindAction(tryAgainButton.OnClick(), () => this.Model.TryAgain());
        }
    }
}
