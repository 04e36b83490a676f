/*
 * Creates an HttpClient over a given cookie container, or one for drive.
 */
using System.Net;
using System.Net.Http;

namespace Kontur.Elba.Mobile.Core.Network
{
    public interface IHttpClientConstructor
    {
        HttpClient CreateHttpClient(CookieContainer cookieContainer);
        HttpClient CreateDriveHttpClient();
    }
}
