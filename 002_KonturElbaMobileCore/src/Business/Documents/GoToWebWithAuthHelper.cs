/*
 * Builds the action that opens a page of the web service in a browser, using a one-time login
 * token where the device allows it.
 */
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Api.Authentication;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class GoToWebWithAuthHelper
    {
        private readonly IOneTimeTokenApi oneTimeTokenApi;
        private readonly ElbaEndpoint elbaEndpoint;
        private readonly IDeviceInfo deviceInfo;

        public GoToWebWithAuthHelper(
            IOneTimeTokenApi oneTimeTokenApi,
            ElbaEndpoint elbaEndpoint,
            IDeviceInfo deviceInfo)
        {
            this.oneTimeTokenApi = oneTimeTokenApi;
            this.elbaEndpoint = elbaEndpoint;
            this.deviceInfo = deviceInfo;
        }
        
        public IActionResult GoToWeb(string url, string queryString, bool skipCurrentScreen = false)
        {
            // Devices flagged by IsOldUrlAndroid get a plain address made from the base server URL
            // and url, with no token; queryString is not used.
            if(deviceInfo.IsOldUrlAndroid())
            {
                string urlOld = $"{elbaEndpoint.GetBaseServerUrl()}/{url}";
                return new GoToUrlActionResult(urlOld, shouldRemoveAuthorizationPage: true, skipCurrentScreen: skipCurrentScreen);
            }
            
            // Other devices get a URL built only when the action runs: the login URL of a freshly
            // generated one-time token, followed by "&" and queryString; url is not used on this
            // path.
            return new GoToUrlActionResult(
                async () => $"{(await oneTimeTokenApi.GenerateToken()).LoginUrl}&{queryString}",
                shouldRemoveAuthorizationPage: true,
                skipCurrentScreen: skipCurrentScreen);
        }
    }
}
