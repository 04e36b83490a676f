/*
 * Carries the access token and session identifier that come back together as one result.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api
{
    public class MobileGetPortalIdResult
    {
        public string AccessToken { get; set; }

        /// <summary>
        /// AuthSID из MSSO
        /// </summary>
        public string AuthSid { get; set; }
    }
}
