/*
 * Shows the registration form, with login and password fields, a register button, a progress bar,
 * an error label and a terms text with clickable links. While RegisterInProgress is true, the
 * progress bar replaces the button and both fields are locked. The button click and the password
 * field's completion action both trim the login, but not the password, before calling Register.
 * Editing either field clears validation. Errors from the model's updateErrorList event are moved
 * to the UI thread, shown joined line by line, and the view scrolls to the top.
 */
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.OS;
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
	[Activity(WindowSoftInputMode = SoftInput.AdjustPan,
		ConfigurationChanges = Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden)]
	[InnerPageStyle]
	public class RegistrationActivity : BaseElbaActivity<RegistrationViewModel>
	{
		#pragma warning disable
		/// <summary>
		/// Used only to move validation-error updates onto the UI thread.
		/// </summary>
		[Inject]
		private IUiThread uiThread;
		#pragma warning restore

		private SpecialEditText passwordEditText;
		private Button registrationButton;
		private ProgressBar progressBar;
		private TextView errorTextView;
		private SpecialEditText loginEditText;
		private NestedScrollView innerNestedScrollView;
		private SpecialTextView bottomSpecialTextView;

		protected override void OnActivityCreate()
		{
			registrationButton = FindViewById<Button>(Resource.Id.RegistrationPage_Registration_Button);
			progressBar = FindViewById<ProgressBar>(Resource.Id.RegistrationPage_ProgressBar);
			errorTextView = FindViewById<TextView>(Resource.Id.SignInPage_ErrorMessage);
			loginEditText = FindViewById<SpecialEditText>(Resource.Id.SignInPage_LoginEdit);
			var loginView = FindViewById<SpecialTextInputLayout>(Resource.Id.Fragment_SignIn_LoginView);
			// Each edit text is linked to its own input layout, which is used for validation
			// display.
			loginEditText.SetValidatableView(loginView);
			loginEditText.SetParentSpecialTextInputLayout(loginView);
			passwordEditText = FindViewById<SpecialEditText>(Resource.Id.SignInPage_PasswordEdit);
			var passwordView = FindViewById<SpecialTextInputLayout>(Resource.Id.Fragment_SignIn_PasswordView);
			passwordEditText.SetValidatableView(passwordView);
			passwordEditText.SetParentSpecialTextInputLayout(passwordView);
			// The error label stays hidden until validation sends a non-empty list.
			errorTextView.Visibility = ViewStates.Gone;
			innerNestedScrollView = FindViewById<NestedScrollView>(Resource.Id.InnerNestedScrollView);
			bottomSpecialTextView = FindViewById<SpecialTextView>(Resource.Id.RegistrationPage_TermsOfService_TextView);
		}

		protected override int GetLayoutId()
		{
			return Resource.Layout.RegistrationPage_Layout;
		}

		protected override void OnResume()
		{
			base.OnResume();
			// The login field takes focus every time the screen resumes, not only the first time
			// it opens.
			loginEditText.RequestFocus();
		}

		public override void Bind(ModelBinder binder)
		{
			// The terms text is set once from Model.BottomHtml rather than bound, so later changes
			// to BottomHtml are not shown. Links are made clickable before the HTML is applied.
			bottomSpecialTextView.LinksClickable = true;
			bottomSpecialTextView.SetHtmlWithLinks(Model.BottomHtml);

			// The progress bar and the register button use opposite values of RegisterInProgress,
			// so one replaces the other during a request.
			binder.Bind(() => progressBar.Visibility, () => Model.RegisterInProgress.ToVisible());
			binder.Bind(() => registrationButton.Visibility, () => (Model.RegisterInProgress == false).ToVisible());
			binder.Bind(() => registrationButton.Visibility, () => (Model.RegisterInProgress == false).ToVisible());
			binder.Bind(() => registrationButton.Enabled, () => Model.RegistrationButtonEnable);
			binder.Bind(() => loginEditText.Enabled, () => Model.RegisterInProgress == false);
			binder.Bind(() => passwordEditText.Enabled, () => Model.RegisterInProgress == false);
			binder.Bind(() => loginEditText.Text, () => Model.Login);
			binder.Bind(() => passwordEditText.Text, () => Model.Password);
			binder.BindAction(loginEditText.OnTextChange(), () => Model.RemoveValidation());
			binder.BindAction(passwordEditText.OnTextChange(), () => Model.RemoveValidation());
			binder.BindAction(registrationButton.OnClick(), () =>
			{
				// Only the login is trimmed, so whitespace in the password is kept as typed.
				loginEditText.Text = loginEditText.Text.TrimSafe();
				return Model.Register();
			});
			// Finishing input on the password field submits the form in the same way as the
			// button.
			binder.BindAction(passwordEditText.OnComplete(), () =>
			{
				loginEditText.Text = loginEditText.Text.TrimSafe();
				return Model.Register();
			});

			this.Model.validation.updateErrorList += (list) => this.uiThread.Invoke(() =>
			{
				// For example, ["a", "b"] is shown as "a\nb". The scroll to the top keeps the
				// label visible on a long form, and an empty list hides the label.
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
				// Runs whether or not there are errors, after the label has been updated.
				binder.SetAllAsError();
			});
		}
	}
}
