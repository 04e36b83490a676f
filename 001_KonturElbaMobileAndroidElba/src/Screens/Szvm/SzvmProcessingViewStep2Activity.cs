/*
 * Shows the step where an SMS code confirms the Szvm report. Views come from OnActivityCreate, and
 * Bind ties them to model flags that swap them in pairs. IsCodeError swaps the subtitle with the
 * error text. SendingInProgress swaps the phone label with the progress view and disables input.
 * ResendingInProgress swaps the resend link with its countdown text. Code edits and resend taps
 * call back into the model.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Szvm;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Szvm
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize, ParentActivity = typeof(Tasks.TasksListActivity))]
    public class SzvmProcessingViewStep2Activity : BaseElbaActivity<SzvmProcessingViewStep2Model>
    {
        private TextView viewError;
        private View viewResendSms;
        private TextView phoneLabel;
        private View textViewSubtitle;
        private View viewCodeProcessingProgress;
        private View viewResendSmsTimeout;
        private TextView textViewSmsTimeoutText;
        private NumberEditText editTextSmsCode;
        private TextView codeCheckingText;

        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_szvm_sms_confirm;
        }

        protected override void OnActivityCreate()
        {
            viewError = FindViewById<TextView>(Resource.Id.viewError);
            viewResendSms = FindViewById(Resource.Id.viewResendSms);
            phoneLabel = FindViewById<TextView>(Resource.Id.phoneLabel);
            textViewSubtitle = FindViewById(Resource.Id.textViewSubtitle);
            viewCodeProcessingProgress = FindViewById(Resource.Id.viewCodeProcessingProgress);
            viewResendSmsTimeout = FindViewById(Resource.Id.viewResendSmsTimeout);
            textViewSmsTimeoutText = FindViewById<TextView>(Resource.Id.textViewSmsTimeoutText);
            codeCheckingText = FindViewById<TextView>(Resource.Id.codeCheckingText);
            editTextSmsCode = FindViewById<NumberEditText>(Resource.Id.editTextSmsCode);
        }

        public override void Bind(ModelBinder binder)
        {
            // Subtitle and error get opposite values of IsCodeError, so they swap rather than
            // overlap.
            binder.Bind(() => textViewSubtitle.Visibility, () => (!Model.IsCodeError).ToVisible());
            binder.Bind(() => viewError.Visibility, () => Model.IsCodeError.ToVisible());
            binder.Bind(() => phoneLabel.Text, () => Model.PhoneLabelText);
            binder.Bind(() => phoneLabel.Visibility, () => (!Model.SendingInProgress).ToVisible());
            binder.Bind(() => viewCodeProcessingProgress.Visibility, () => Model.SendingInProgress.ToVisible());
            // While the code is being sent, both the code field and the resend link are disabled,
            // so neither input can change mid-request.
            binder.Bind(() => editTextSmsCode.Enabled, () => !Model.SendingInProgress);
            binder.Bind(() => editTextSmsCode.Text, () => Model.SmsCode);
            binder.Bind(() => viewResendSms.Enabled, () => !Model.SendingInProgress);
            // With Inited true and ResendingInProgress false, the resend link is visible and the
            // timeout text is not. When resending starts, they swap. Before Inited, neither gets a
            // visible value.
            binder.Bind(() => viewResendSms.Visibility, () => (!Model.ResendingInProgress && Model.Inited).ToVisible());
            binder.Bind(() => textViewSmsTimeoutText.Text, () => Model.SmsResendingText);
            binder.Bind(() => codeCheckingText.Text, () => Model.CodeCheckingText);
            binder.Bind(() => viewResendSmsTimeout.Visibility, () => Model.ResendingInProgress.ToVisible());

            binder.BindAction(viewResendSms.OnClick(), () => Model.ResendSms());
            // The SumChanged handler passes no value, so only Model.OnSmsCodeChanged is called.
            binder.BindAction(action => editTextSmsCode.SumChanged += action, () => Model.OnSmsCodeChanged());
        }
    }
}
