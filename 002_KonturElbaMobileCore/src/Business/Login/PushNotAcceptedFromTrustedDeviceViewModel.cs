/*
 * Shown when a trusted device did not accept the login push. TryAgain returns to the prelogin
 * screen and resets history, so back navigation cannot come back here.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Login;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class PushNotAcceptedFromTrustedDeviceViewModel : ElbaViewModel
    {
        public IActionResult TryAgain()
        {
            return new GoToActionResult(typeof(PreloginViewModel), ScreenHistory.Reset);
        }
    }
}
