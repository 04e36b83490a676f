/*
 * Screen for recovering a forgotten PIN. OnActivityCreate finds the login and password fields,
 * buttons, progress bar and error view, and Bind ties them to PinCodeRecoveryViewModel. Submitting
 * the password field or pressing the login button calls RecoverCode, and the forgot-password
 * button calls RecoverPassword. While recovery is in progress, both buttons are hidden, the
 * progress bar shows and the password field is disabled. The model's validation errors are applied
 * on the UI thread.
 */
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI;
using ActivityAttribute = Android.App.ActivityAttribute;
using ConfigChanges = Android.Content.PM.ConfigChanges;
using SoftInput = Android.Views.SoftInput;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure.PinCode
{
    [InnerPageStyle]
    [Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        WindowSoftInputMode = SoftInput.AdjustNothing)]
    public class PinCodeRecoveryActivity : BaseElbaActivity<PinCodeRecoveryViewModel>
    {
        [SimpleContainer.Infection.Inject]
        private readonly IUiThread uiThread;

        private View progressBar;
        private Button forgotPasswordButton;
        private SpecialEditText passwordEditText;
        private SpecialEditText loginEditText;
        private Button loginButton;
        private ErrorView errorView;
        private TextView recoverPinMessageTextView;

        protected override int GetLayoutId()
        {
            return Resource.Layout.Activity_RequestCode;
        }

        protected override void OnActivityCreate()
        {
            loginEditText = FindViewById<SpecialEditText>(Resource.Id.loginEditText);
            loginEditText.SetValidatableView(FindViewById<SpecialTextInputLayout>(Resource.Id.loginLayout));

            passwordEditText = FindViewById<SpecialEditText>(Resource.Id.passwordEditText);
            var passwordLayout = FindViewById<SpecialTextInputLayout>(Resource.Id.passwordLayout);
            passwordEditText.SetValidatableView(passwordLayout);

            forgotPasswordButton = FindViewById<Button>(Resource.Id.forgotPasswordButton);
            loginButton = FindViewById<Button>(Resource.Id.loginButton);
            progressBar = FindViewById(Resource.Id.recoverPasswordProgressView);

            errorView = FindViewById<ErrorView>(Resource.Id.loginErrorView);

            recoverPinMessageTextView = FindViewById<TextView>(Resource.Id.recoverPinMessageTextView);
        }

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => recoverPinMessageTextView.Text, () => Model.TopText);

            binder.BindAction(forgotPasswordButton.OnClick(), () => Model.RecoverPassword());
            binder.BindAction(passwordEditText.OnComplete(), () => Model.RecoverCode());
            binder.BindAction(loginButton.OnClick(), () => Model.RecoverCode());
            binder.Bind(() => loginEditText.Text, () => Model.Login);
            binder.Bind(() => passwordEditText.Text, () => Model.Password);
            // The same flag drives both buttons and the progress bar, so either the two buttons or
            // the progress bar is visible.
            binder.Bind(() => forgotPasswordButton.Visibility, () => (Model.InRecoveringProgress == false).ToVisible());
            binder.Bind(() => loginButton.Visibility, () => (Model.InRecoveringProgress == false).ToVisible());
            binder.Bind(() => progressBar.Visibility, () => Model.InRecoveringProgress.ToVisible());
            binder.Bind(() => passwordEditText.Enabled, () => Model.InRecoveringProgress == false);
            // Enablement follows CanRecover, which is separate from the visibility tied to
            // progress.
            binder.Bind(() => loginButton.Enabled, () => Model.CanRecover);

            // Any text change in either field clears the shown validation.
            binder.BindAction(loginEditText.OnTextChange(), () => Model.RemoveValidation());
            binder.BindAction(passwordEditText.OnTextChange(), () => Model.RemoveValidation());
            // The handler switches to the UI thread before it sets the errors and marks the bound
            // fields, because both steps touch views.
            Model.validation.updateErrorList += list => uiThread.Invoke(() =>
            {
                errorView.Errors = list;
                binder.SetAllAsError();
            });
        }
    }
}
