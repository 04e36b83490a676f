/*
 * Shows the password recovery form: an email field, a submit button, a progress indicator and an
 * error label. RecoverCompleted swaps the whole form for the success text. RecoverInProgress swaps
 * the button for the progress indicator and locks the field. Both a button click and the
 * keyboard's completion action trim the email before calling RecoverPassword. Validation errors
 * arrive through the model's updateErrorList event, are moved to the UI thread, and are shown
 * joined line by line.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Login
{
	[Activity(WindowSoftInputMode = SoftInput.AdjustResize,
		ConfigurationChanges = Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden)]
	[InnerPageStyle]
	public class RecoverPasswordActivity : BaseElbaActivity<RecoverPasswordViewModel>
	{
		#pragma warning disable
		/// <summary>
		/// Used only to move validation-error updates onto the UI thread.
		/// </summary>
		[Inject]
		private IUiThread uiThread;
		#pragma warning restore

		private TextView successResultTextView;
		private View formView;

		private TextView errorTextView;
		private SpecialEditText loginEditText;
		private Button recoverPasswordButton;
		private View progressBar;
		private NestedScrollView innerNestedScrollView;

		protected override int GetLayoutId()
		{
			return Resource.Layout.ConfirmationPasswordLayout;
		}

		protected override void OnActivityCreate()
		{
			successResultTextView = FindViewById<TextView>(Resource.Id.RecoverPassword_Text);
			formView = FindViewById(Resource.Id.RecoverPasswordForm);
			errorTextView = FindViewById<TextView>(Resource.Id.SignInPage_ErrorMessage);
			loginEditText = FindViewById<SpecialEditText>(Resource.Id.SignInPage_LoginEdit);
			var loginView = FindViewById<SpecialTextInputLayout>(Resource.Id.Fragment_SignIn_LoginView);
			// Links the edit text to its surrounding input layout, the view that
			// SetValidatableView and the error marking act on.
			loginEditText.SetValidatableView(loginView);
			loginEditText.SetParentSpecialTextInputLayout(loginView);
			recoverPasswordButton = FindViewById<Button>(Resource.Id.ConfirmPassword_StartSession_Button);
			progressBar = FindViewById(Resource.Id.ConfirmPassword_ProgressBar);
			innerNestedScrollView = FindViewById<NestedScrollView>(Resource.Id.InnerNestedScrollView);
			// The error label starts hidden and is shown only when a non-empty error list arrives.
			errorTextView.Visibility = ViewStates.Gone;
		}

		public override void Bind(ModelBinder binder)
		{
			// The form and the success text are driven by opposite values of RecoverCompleted, so
			// only one of them is visible at a time.
			binder.Bind(() => formView.Visibility, () => (Model.RecoverCompleted == false).ToVisible());
			binder.Bind(() => successResultTextView.Visibility, () => Model.RecoverCompleted.ToVisible());
			binder.Bind(() => successResultTextView.Text, () => Model.SuccessText);
			// The progress indicator and the submit button also use opposite values of
			// RecoverInProgress, so the indicator takes the button's place during a request.
			binder.Bind(() => progressBar.Visibility, () => (Model.RecoverInProgress).ToVisible());
			binder.Bind(() => recoverPasswordButton.Visibility, () => (Model.RecoverInProgress == false).ToVisible());
			binder.Bind(() => recoverPasswordButton.Enabled, () => Model.RecoverPasswordButtonEnabled);
			binder.Bind(() => loginEditText.Enabled, () => !Model.RecoverInProgress);
			binder.Bind(() => loginEditText.Text, () => Model.Email);
			binder.BindAction(recoverPasswordButton.OnClick(), () =>
			{
				// Surrounding whitespace is stripped from the field before submitting. TrimSafe is
				// used so the call holds up when the text is null.
				loginEditText.Text = loginEditText.Text.TrimSafe();
				return Model.RecoverPassword();
			});
			// Any edit to the email clears the current validation state.
			binder.BindAction(loginEditText.OnTextChange(), () => Model.RemoveValidation());
			binder.BindAction(loginEditText.OnComplete(), () =>
			{
				loginEditText.Text = loginEditText.Text.TrimSafe();
				return Model.RecoverPassword();
			});
			this.Model.validation.updateErrorList += (list) => this.uiThread.Invoke(() =>
			{
				// An empty list hides the label. A non-empty one shows each message on its own
				// line, for example ["a", "b"] gives "a\nb", and scrolls to the top so the label
				// can be seen.
				if (list.Any())
				{
					this.errorTextView.Visibility = ViewStates.Visible;
					this.errorTextView.Text = string.Join("\n", list);
					this.innerNestedScrollView.SmoothScrollTo(0, 0);
				}
				else
				{
					this.errorTextView.Visibility = ViewStates.Gone;
				}
				// Runs on both branches, after the label has been updated.
				binder.SetAllAsError();
			});
		}
	}
}
