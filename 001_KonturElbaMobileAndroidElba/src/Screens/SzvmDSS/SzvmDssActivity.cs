/*
 * Attaches the generic DssActivity and DssErrorActivity screens to the Szvm view models as
 * concrete activity classes. Neither adds members: each only carries its Android activity
 * registration, which handles orientation and screen-size changes in place and pans the window for
 * the soft keyboard.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Screens.DSS;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Szvm;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SzvmDSS
{
    [NavigationBarWhite]
    [Activity(
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class SzvmDssActivity : DssActivity<SzvmDssViewModel>
    {
    }

    [NavigationBarWhite]
    [Activity(
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class SzvmDssErrorActivity : DssErrorActivity<SzvmDssErrorViewModel>
    {
    }
}
