/*
 * Backs a screen that offers only two actions: closing, or changing the password on the web. It
 * opts out of the pin-code screen. ChangePassword opens the server's settings login page through
 * the URL opener, then closes this screen.
 */
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class OnlyCancelPushLoginViewModel : ElbaViewModel
    {
        private readonly ElbaEndpoint elbaEndpoint;
        private readonly IUrlOpener urlOpener;

        public override bool CanPinCoded => false;

        public OnlyCancelPushLoginViewModel(
            IUrlOpener urlOpener,
            ElbaEndpoint elbaEndpoint)
        {
            this.urlOpener = urlOpener;
            this.elbaEndpoint = elbaEndpoint;
        }

        public ModelBinding.ActionResults.IActionResult CloseScreen()
        {
            return ElbaViewModel.Close();
        }

        public ModelBinding.ActionResults.IActionResult ChangePassword()
        {
            urlOpener.OpenUrl(elbaEndpoint.GetBaseServerUrl() + "/AccessControl/Login?name=Settings", true, true, false);
            return Close();
        }

    }
}
