/*
 * First-time PIN setup screen, built on PinCodeBaseSetActivity with PinCodeFirstSetViewModel;
 * unlike the regular set screen, it also hides the navigation bar.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Requisites;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure.PinCode
{
    [NavigationBarWhite]
    [NavigationBarHidden]
    [Activity(
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        WindowSoftInputMode = SoftInput.AdjustNothing)]
    public class PinCodeFirstSetActivity : PinCodeBaseSetActivity<PinCodeFirstSetViewModel>
    {
    }
}
