/*
 * Fetches a portal id from the server with a single GET through the shared endpoint and returns
 * the deserialized result.
 */
using System.Threading.Tasks;

using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.Core.Api
{
  public class MobileGetPortalIdApi : IMobileGetPortalIdApi
  {
    private readonly IElbaEndpoint endpoint;

    public MobileGetPortalIdApi(IElbaEndpoint endpoint)
    {
      this.endpoint = endpoint;
    }

    public async Task<MobileGetPortalIdResult> GetPortalId()
    {
      return await endpoint.Get("MobileGetPortalId/Get")
                           .ExecuteAsync<MobileGetPortalIdResult>()
                           .ConfigureAwait(false);
    }
  }
}
