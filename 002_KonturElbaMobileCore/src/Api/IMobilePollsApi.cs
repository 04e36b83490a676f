/*
 * Fetches a poll URL while completing that poll, or completes a poll by name.
 */
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Api
{
	public interface IMobilePollsApi
	{
		Task<string> GetMobileReconciliationActPollUrlAndCompletePoll();
		Task CompletePoll(string name);
	}
}
