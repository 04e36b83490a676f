/*
 * PIN change screen that reuses PinCodeBaseSetActivity with PinCodeSetViewModel and keeps the
 * navigation bar shown.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Requisites;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure.PinCode
{
    [NavigationBarWhite]
    [Activity(
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        WindowSoftInputMode = SoftInput.AdjustNothing)]
    public class PinCodeSetActivity : PinCodeBaseSetActivity<PinCodeSetViewModel>
    {
    }
}
