/*
 * Covers two poll calls on the server. The first fetches a reconciliation-act poll URL as a
 * string. The second marks a poll as completed by name.
 */
using System.Threading.Tasks;

using Kontur.Elba.Mobile.Core.Network;

namespace Kontur.Elba.Mobile.Core.Api
{
  public class MobilePollsApi : IMobilePollsApi
  {
    private readonly IElbaEndpoint elba;

    public MobilePollsApi(IElbaEndpoint elba)
    {
      this.elba = elba;
    }

    public async Task<string> GetMobileReconciliationActPollUrlAndCompletePoll()
    {
      return await elba.Get("MobilePolls/GetMobileReconciliationActPollUrlAndCompletePoll")
                       .ExecuteAsync<string>()
                       .ConfigureAwait(false);
    }

    public Task CompletePoll(string name)
    {
      // The poll name is sent as a query parameter on the POST, not in the body.
      return elba.PostTo("MobilePolls/CompletePoll")
                 .WithQuery("name", name)
                 .ExecuteAsync();
    }
  }
}
