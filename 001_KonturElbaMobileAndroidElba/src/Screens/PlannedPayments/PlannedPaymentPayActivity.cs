/*
 * Declares the planned-payment pay screen by pairing BasePlannedPaymentPayActivity with its two
 * view-model types; all of the screen's behaviour comes from that base class.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PlannedPayments
{
    [Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class PlannedPaymentPayActivity : BasePlannedPaymentPayActivity<PlannedPaymentPayViewModel,
        PlannedPaymentPayInitInformationViewModel>
    {
    }
}
