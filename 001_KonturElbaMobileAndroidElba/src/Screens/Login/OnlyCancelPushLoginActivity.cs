/*
 * Shows a screen with two buttons: one closes it through the model's CloseScreen, the other calls
 * ChangePassword. OnActivityCreate finds both buttons and tints the status bar with the push-login
 * dim colour. Bind then wires the clicks to the model, so it relies on OnActivityCreate having
 * found the buttons first.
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
    /// <summary>
    /// Screen-size and orientation changes are handled by the running activity instead of
    /// recreating it, so the found buttons and their bindings survive rotation.
    /// </summary>
    [NavigationBarHidden]
    [Android.App.Activity(
        WindowSoftInputMode = Android.Views.SoftInput.AdjustResize,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class OnlyCancelPushLoginActivity : BaseElbaActivity<OnlyCancelPushLoginViewModel>
    {
        private Android.Widget.Button changePasswordButton;
        private Android.Widget.Button noChangePasswordButton;

        protected override int GetLayoutId()
        {
            return Resource.Layout.OnlyCancelPushLoginPage;
        }

        protected override void OnActivityCreate()
        {
            this.changePasswordButton = this.FindViewById<Android.Widget.Button>(Resource.Id.changePasswordButton);
            this.noChangePasswordButton = this.FindViewById<Android.Widget.Button>(Resource.Id.noChangePasswordButton);

            var hiddenNavigationBarDimColorPushLoginColor = this.GetColorObjectCrossplatform(Resource.Color.hiddenNavigationBarDimColorPushLogin);
            // The colour is set once at creation, and nothing in this class changes the status bar
            // afterwards.
            this.Window.SetStatusBarColorCrossplatform(hiddenNavigationBarDimColorPushLoginColor);
        }

        public override void Bind(ModelBinder binder)
        {
            binder.BindAction(noChangePasswordButton.OnClick(), () => Model.CloseScreen());
            binder.BindAction(changePasswordButton.OnClick(), () => Model.ChangePassword());
        }
    }
}
