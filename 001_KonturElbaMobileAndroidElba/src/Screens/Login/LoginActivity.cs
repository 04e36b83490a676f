/*
 * Login screen with two text fields, login and password-recovery buttons, a push resend countdown
 * and an error list, all driven by LoginViewModel through the binder. OnActivityCreate finds and
 * wires the views, OnResume refocuses the login field and shows any pending custom error, and Bind
 * links view state to model flags and clicks to model actions. Validation errors arrive through
 * Model.validation.updateErrorList and are drawn on the UI thread. Android autofill is used only
 * when UseAutofill holds. It is committed after a login that navigates, and cancelled when a field
 * is cleared or the user goes back.
 */
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Views.Autofill;
using Android.Widget;
using Java.Lang;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.PushNotifications;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using SimpleContainer.Infection;
using StringHelpers = Kontur.Elba.Mobile.Core.Helpers.StringHelpers;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Login
{
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class LoginActivity : BaseElbaActivity<LoginViewModel>
    {
        [Inject] 
        private IUiThread uiThread;
        [Inject] 
        private AndroidPushState androidPushState;
        [Inject]
        private IDialogs dialogs;
        [Inject]
        private DebugModeDetector debugModeDetector;

        private SpecialEditText loginEditText;
        private SpecialEditText passwordEditText;
        private SpecialTextInputLayout loginEditTextWrapper;
        private SpecialTextInputLayout passwordEditTextWrapper;
        private Button loginButton;
        private Button recoverPasswordButton;
        private ProgressBar progressBar;
        private TextView errorTextView;
        private NestedScrollView innerNestedScrollView;
        private LinearLayout sendPushAgainBlock;
        private SpecialTextView sendPushAgainTextView;

        /// <summary>
        /// Assigned only when UseAutofill is true, and every use goes through the same check.
        /// </summary>
        private AutofillManager autofillManager;

        protected override int GetLayoutId()
        {
            return Resource.Layout.Login;
        }

        protected override void OnActivityCreate()
        {
            Title = "";
            SupportActionBar.SetDisplayShowCustomEnabled(true);
            ShowBackArrow(true);

            loginButton = FindViewById<Button>(Resource.Id.login);
            recoverPasswordButton = FindViewById<Button>(Resource.Id.recover_password_button);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            errorTextView = FindViewById<TextView>(Resource.Id.errorTextView);
           
            sendPushAgainBlock = FindViewById<LinearLayout>(Resource.Id.send_push_block);
            sendPushAgainTextView = FindViewById<SpecialTextView>(Resource.Id.send_push_text);
            
            var appLogoImageView = FindViewById<ImageView>(Resource.Id.appLogoImageView);
            // Tints the logo with title_color; SrcIn keeps the logo's shape and replaces its
            // colours.
            appLogoImageView.SetColorFilter(UIHelpersAndroid.GetColorObjectCrossplatform(this, Resource.Color.title_color), PorterDuff.Mode.SrcIn);
            
            loginEditText = FindViewById<SpecialEditText>(Resource.Id.loginEditText);
            loginEditTextWrapper = FindViewById<SpecialTextInputLayout>(Resource.Id.loginEditTextWrapper);
            // Each field is linked to its surrounding input layout, which also serves as the
            // field's validation view.
            loginEditText.SetValidatableView(loginEditTextWrapper);
            loginEditText.SetParentSpecialTextInputLayout(loginEditTextWrapper);
            
            passwordEditText = FindViewById<SpecialEditText>(Resource.Id.passwordEditText);
            passwordEditTextWrapper = FindViewById<SpecialTextInputLayout>(Resource.Id.passwordEditTextWrapper);
            passwordEditText.SetValidatableView(passwordEditTextWrapper);
            passwordEditText.SetParentSpecialTextInputLayout(passwordEditTextWrapper);

            innerNestedScrollView = FindViewById<NestedScrollView>(Resource.Id.innerNestedScrollView);

            // Stays hidden until updateErrorList delivers a non-empty list.
            errorTextView.Visibility = ViewStates.Gone;
            
            if (UseAutofill)
            {
                // Standard autofill hint strings, so an autofill service can tell the username
                // field from the password field.
                loginEditText.SetAutofillHints("username");
                passwordEditText.SetAutofillHints("password");
                autofillManager = GetSystemService(Class.FromType(typeof(AutofillManager))) as AutofillManager;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Runs on every resume, not only on the first start.
            androidPushState.ClearAlreadyGetToken();
            loginEditText.RequestFocus();
            
            // A custom error is shown in a dialog rather than in the inline error list, and the
            // back arrow is hidden.
            if (StringHelpers.IsFilled(Model.CustomError))
            {
                ShowBackArrow(false);
                
                // The dialog's button sets CustomError to null, so the alert does not appear again
                // on the next resume.
                dialogs.NewAlert()
                    .SetMessage(Model.CustomError)
                    .SetMainButton(() => Model.CustomError = null, false)
                    .Show();
            }
        }

        /// <summary>
        /// Any autofill session is cancelled after the base back handling, so leaving the screen
        /// discards what was entered.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            CancelAutofillIfCan();
        }

        private void CancelAutofillIfCan()
        {
            if (UseAutofill)
            {
                autofillManager.Cancel();
            }
        }

        private void CommitAutofillIfCan()
        {
            if (UseAutofill)
            {
                autofillManager.Commit();
            }
        }

        /// <summary>
        /// Autofill needs Android 8.0 (BuildVersionCodes.O, API 26) or later. It is further limited
        /// to debug mode, so otherwise the AutofillManager is never fetched or called.
        /// </summary>
        private bool UseAutofill => debugModeDetector.IsDebug && !(Build.VERSION.SdkInt < BuildVersionCodes.O);

        public override void Bind(ModelBinder binder)
        {
            // While LoginInProgress is set, the spinner replaces the login button. While the push
            // countdown runs, the fields and login button are disabled and the recover button is
            // hidden.
            binder.Bind(() => progressBar.Visibility, () => Model.LoginInProgress.ToVisible());
            binder.Bind(() => loginButton.Visibility, () => (Model.LoginInProgress == false).ToVisible());
            binder.Bind(() => recoverPasswordButton.Visibility, () => (!Model.LoginInProgress && !Model.CountingInProgress).ToVisible());
            binder.Bind(() => loginButton.Enabled, () => Model.LoginButtonsEnabled && !Model.CountingInProgress);
            binder.Bind(() => loginEditText.Enabled, () => !Model.LoginInProgress && !Model.CountingInProgress);
            binder.Bind(() => passwordEditText.Enabled, () => !Model.LoginInProgress && !Model.CountingInProgress);
            binder.Bind(() => loginEditText.Text, () => Model.Login);
            binder.Bind(() => passwordEditText.Text, () => Model.Password);
            binder.Bind(() => sendPushAgainTextView.Text, () => Model.CounterText);
            binder.Bind(() => sendPushAgainBlock.Visibility, () => Model.CountingInProgress.ToVisible());

            // Starts the model's wait timer whenever OnViewDidAppear fires.
            binder.BindAction(action => OnViewDidAppear += action, () => Model.WaitTimer());
            
            // Any edit in either field clears the current validation state.
            binder.BindAction(loginEditText.OnTextChange(), () => Model.RemoveValidation());
            binder.BindAction(passwordEditText.OnTextChange(), () => Model.RemoveValidation());
            binder.BindAction(loginButton.OnClick(), async () =>
            {
                // The login is trimmed in the field itself before DoLogin, so the model sees the
                // trimmed text.
                loginEditText.Text = loginEditText.Text.TrimSafe();
                var res = await Model.DoLogin();

                // Only results that navigate count as a successful login; autofill is committed
                // only then, so a rejected login is not saved.
                if (res is GoToActionResult || res is GoToModalScreenActionResult)
                {
                    CommitAutofillIfCan();
                }

                return res;
            });
            // Finishing input in the password field also logs in, but this path calls DoLogin
            // without committing autofill.
            binder.BindAction(passwordEditText.OnComplete(), () =>
            {
                loginEditText.Text = loginEditText.Text.TrimSafe();
                return Model.DoLogin();
            });
            
            binder.BindAction(recoverPasswordButton.OnClick(), () => Model.RecoverPassword());
            
            // Views are touched only inside uiThread.Invoke. A non-empty list is shown one error
            // per line, and the scroll view returns to the top so the errors are visible.
            Model.validation.updateErrorList += list =>
            {
                uiThread.Invoke(() =>
                {
                    if (list.Any())
                    {
                        errorTextView.Visibility = ViewStates.Visible;
                        errorTextView.Text = string.Join("\n", list);
                        innerNestedScrollView.SmoothScrollTo(0, 0);
                    }
                    else
                    {
                        errorTextView.Visibility = ViewStates.Gone;
                    }

                    // Runs for both an empty and a non-empty list.
                    binder.SetAllAsError();
                });
            };
            
            // Clearing the login also clears the password; focus goes to the wrapper and then to
            // the field, and the handler returns NoActionResult instead of a model result.
            binder.BindAction(loginEditText.OnBlackClearButtonClick(), () =>
            {
                CancelAutofillIfCan();
                
                loginEditText.Text = "";
                passwordEditText.Text = "";
                loginEditTextWrapper.RequestFocus();
                loginEditText.RequestFocus();
                return new NoActionResult();
            });
            
            // Clears only the password, leaving the login as it is.
            binder.BindAction(passwordEditText.OnBlackClearButtonClick(), () =>
            {
                CancelAutofillIfCan();
                
                passwordEditText.Text = "";
                passwordEditTextWrapper.RequestFocus();
                passwordEditText.RequestFocus();
                return new NoActionResult();
            });
        }
    }
}
