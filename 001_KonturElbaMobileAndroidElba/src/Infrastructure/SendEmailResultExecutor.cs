/*
 * Opens the system chooser with an email intent built from a SendEmailResult. It runs on the UI
 * thread and uses the context kept by ContextKeeper.
 */
using Android.Content;
using Android.Net;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public class SendEmailResultExecutor : IActionResultExecutor<SendEmailResult>
    {
        private readonly UiThreadInvoker uiThreadInvoker;

        public SendEmailResultExecutor(UiThreadInvoker uiThreadInvoker)
        {
            this.uiThreadInvoker = uiThreadInvoker;
        }

        public void Execute(SendEmailResult actionResult)
        {
            uiThreadInvoker.Invoke(() =>
            {
                var emailIntent = new Intent(Intent.ActionSendto);
                // The addresses are joined with ';' into a mailto URI; with ActionSendto this
                // targets only apps that handle mailto.
                emailIntent.SetData(Uri.Parse("mailto:" + EmailHelpers.GetEmailsString(';', actionResult.Email)));
                emailIntent.PutExtra(Intent.ExtraSubject, actionResult.Subject);
                emailIntent.PutExtra(Intent.ExtraText, actionResult.Text);

                // The context is used without a null check before StartActivity.
                var context = ContextKeeper.Instance.SafetyGet(ContextGet.StartActivity);
                context.StartActivity(Intent.CreateChooser(emailIntent, "Отправить"));
            });
        }
    }
}
