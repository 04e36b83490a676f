/*
 * Shows the SMS code entry screen: a numeric code field, a login button, a resend button, a notice
 * that a message was sent, and an error label. FormDisabled swaps the login button for the
 * progress indicator and locks the field and the resend button. CantSendNewSMS shows the sent
 * notice in place of the resend button. Completing the field or clicking login calls EnterSMSCode,
 * and editing the field clears errors. Validation errors from the model are moved to the UI thread
 * and shown line by line.
 */
using System.Linq;
using Android.App;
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
	public class SmsCodeEnterActivity : BaseElbaActivity<SmsCodeEnterViewModel>
	{
		#pragma warning disable
		/// <summary>
		/// Used only to move validation-error updates onto the UI thread.
		/// </summary>
		[Inject]
		private IUiThread uiThread;
		#pragma warning restore

		private LabeledNumberEditText smsLabeledEditText;
		private Button loginButton;
		private View progressBar;
		private Button resendSmsCodeButton;
		private View smsSendedView;
		private TextView errorTextView;

		protected override int GetLayoutId()
		{
			return Resource.Layout.EnterSmsCodePageLayout;
		}

		protected override void OnActivityCreate()
		{
			smsLabeledEditText = FindViewById<LabeledNumberEditText>(Resource.Id.EnterSMSCode_CodeView);
			smsLabeledEditText.RequestFocusOnChangeText = true;
			smsSendedView = FindViewById(Resource.Id.EnterSMSCode_SmsSended);
			loginButton = FindViewById<Button>(Resource.Id.EnterSMSCode_LoginButton);
			// The resend button and the progress indicator come from a shared progress panel,
			// located by its ProgressPanel ids.
			resendSmsCodeButton = FindViewById<Button>(Resource.Id.ProgressPanel_Button);
			progressBar = FindViewById(Resource.Id.ProgressPanel_ProgressBar);
			errorTextView = FindViewById<TextView>(Resource.Id.SignInPage_ErrorMessage);
			errorTextView.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Builds a logo image sized by the signin_logo_width dimension, with a wrap-content
		/// height, and centers it in the top header. It also looks up the error label again and
		/// hides it.
		/// </summary>
		private void addLogoToNavigationLine()
		{
			var image = new ImageView(this)
			{
				CropToPadding = true
			};
			image.SetAdjustViewBounds(true);
			image.SetImageResource(Resource.Drawable.ElbaMobile2018_logoscaleblue);
			var layoutParams = new global::Android.Widget.RelativeLayout.LayoutParams(
				this.Resources.GetDimensionPixelSize(Resource.Dimension.signin_logo_width),
				global::Android.Views.ViewGroup.LayoutParams.WrapContent);
			layoutParams.AddRule(LayoutRules.CenterInParent);
			this.TopScreenHeaderView.AddView(image, layoutParams);

			errorTextView = FindViewById<TextView>(Resource.Id.SignInPage_ErrorMessage);
			errorTextView.Visibility = ViewStates.Gone;
		}

		protected override void OnResume()
		{
			base.OnResume();
			// The code field takes focus each time the screen resumes.
			smsLabeledEditText.RequestFocus();
		}

		public override void Bind(ModelBinder binder)
		{
			// The sent notice and the resend button use opposite values of CantSendNewSMS, so only
			// one of them is shown.
			binder.Bind(() => smsSendedView.Visibility, () => Model.CantSendNewSMS.ToVisible());
			binder.Bind(() => resendSmsCodeButton.Visibility, () => (!Model.CantSendNewSMS).ToVisible());
			binder.Bind(() => resendSmsCodeButton.Enabled, () => !Model.FormDisabled);
			binder.Bind(() => smsLabeledEditText.Text, () => Model.SmsCode);
			binder.Bind(() => smsLabeledEditText.Enabled, () => !Model.FormDisabled);
			// The code is trimmed before the filled check, so spaces around it have no effect on
			// whether login is enabled.
			binder.Bind(() => loginButton.Enabled, () => Model.SmsCode.TrimSafe().IsFilled());
			binder.Bind(() => loginButton.Visibility, () => (!Model.FormDisabled).ToVisible());
			binder.Bind(() => progressBar.Visibility, () => Model.FormDisabled.ToVisible());
			// Finishing input and clicking login both call EnterSMSCode.
			binder.BindAction(smsLabeledEditText.OnComplete(), () => Model.EnterSMSCode());
			binder.BindAction(loginButton.OnClick(), () => Model.EnterSMSCode());
			binder.BindAction(resendSmsCodeButton.OnClick(), () => Model.ResendSMSCode());
			binder.BindAction(smsLabeledEditText.OnTextChange(), () => Model.ClearErrors());

			this.Model.validation.updateErrorList += (list) => this.uiThread.Invoke(() =>
			{
				// Visibility follows list.Any() in every case, but the text is only replaced when
				// the list is non-empty. An empty list therefore hides the label while keeping its
				// old text.
				this.errorTextView.Visibility = list.Any().ToVisible();
				if (list.Any())
				{
					this.errorTextView.Text = string.Join("\n", list);
				}
				// Runs after every error update, including one that clears the errors.
				binder.SetAllAsError();
			});
		}
	}
}
