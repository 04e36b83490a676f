/*
 * Calls the server action that activates the bonus for a new organization, tagging the request
 * with the organization taken from the ambient organization context.
 */
using System.Threading.Tasks;

using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.Core.Api
{
  public class MobileBonusActivationApi : IMobileBonusActivationApi
  {
    private readonly IElbaEndpoint elba;
    private readonly IOrganizationContext organizationContext;

    public MobileBonusActivationApi(IElbaEndpoint elba, IOrganizationContext organizationContext)
    {
      this.elba = elba;
      this.organizationContext = organizationContext;
    }

    public async Task<MobileBonusActivationResult> Activate()
    {
      // GetOrDefault may return null when no organization is selected; the value is passed to
      // WithOrganizationId as is.
      return await elba.PostTo("MobileNewOrganizationBonusActivation/Activate")
        .WithOrganizationId(organizationContext.GetOrDefault())
        .ExecuteAsync<MobileBonusActivationResult>()
        .ConfigureAwait(false);
    }
  }
}
