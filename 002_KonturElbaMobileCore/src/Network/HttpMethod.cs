/*
 * GET and POST, with Get and Post as aliases of the same values.
 */
namespace Kontur.Elba.Mobile.Core.Network
{
    public enum HttpMethod
    {
        GET,
        POST,

        Get = GET,
        Post = POST
    }
}
