/*
 * Declares the self-insurance planned-payment pay screen by fixing the generic parameters of
 * BasePlannedPaymentPayActivity; it adds no members, so its behaviour comes from that base.
 */
using Android.App;
using Android.Content.PM;
using Android.Text;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.PlannedPayments;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SelfInsurance
{
    /// <summary>
    /// The keyboard pans the window rather than resizing it, and rotation or screen-size changes
    /// don't recreate the activity.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SelfInsurancePaymentActivity : BasePlannedPaymentPayActivity<SelfInsurancePlannedPaymentViewModel, SelfInsuranceViewModelInitInformation>
    {
    }
}
