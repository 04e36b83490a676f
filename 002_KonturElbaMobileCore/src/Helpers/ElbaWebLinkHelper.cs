/*
 * Builds a login link: on each call it requests a one-time token and appends the query string to
 * the token's login URL.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Authentication;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public class ElbaWebLinkHelper
    {
        private readonly IOneTimeTokenApi oneTimeTokenApi;

        public ElbaWebLinkHelper(IOneTimeTokenApi oneTimeTokenApi)
        {
            this.oneTimeTokenApi = oneTimeTokenApi;
        }

        public async Task<string> Get(string queryString)
        {
            var result = await oneTimeTokenApi.GenerateToken();

            // Null unless there is a result and both parts pass IsFilled; queryString goes after
            // '&' unescaped, so "x=1" gives LoginUrl + "&x=1".
            if (result != null && result.LoginUrl.IsFilled() && queryString.IsFilled())
                return $"{result.LoginUrl}&{queryString}";

            return null;
        }
    }
}
