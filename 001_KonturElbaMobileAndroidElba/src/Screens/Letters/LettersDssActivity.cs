/*
 * Declares the DSS screen for letters as a DssActivity over LetterDssViewModel, with a white
 * navigation bar; rotation and resizing do not recreate it.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Kontur.Elba.Mobile.Core.Business.Letters;
using Kontur.Elba.Mobile.AndroidElba.Screens.DSS;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Letters
{
    [NavigationBarWhite]
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class LettersDssActivity : DssActivity<LetterDssViewModel> { }
}
