/*
 * Email-sending screen for a document. All behaviour comes from BaseSendViaEmailActivity, set here
 * only by the view model type and the activity attributes.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Documents;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SendDocumentViaEmailActivity : BaseSendViaEmailActivity<SendDocumentViaEmailViewModel>
    {
    }
}
