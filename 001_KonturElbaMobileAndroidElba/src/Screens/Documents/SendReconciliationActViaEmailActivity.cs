/*
 * Email-sending screen for a reconciliation act. It adds nothing to BaseSendViaEmailActivity
 * beyond its view model type and the activity attributes.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SendReconciliationActViaEmailActivity : BaseSendViaEmailActivity<SendReconciliationActViaEmailViewModel>
    {
    }
}
