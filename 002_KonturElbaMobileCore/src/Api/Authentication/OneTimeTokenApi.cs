/*
 * Requests a one-time login link for the current user with a GET and returns the server's response
 * wrapped as a LoginUrl.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Network;

namespace Kontur.Elba.Mobile.Core.Api.Authentication
{
	public class OneTimeTokenApi : IOneTimeTokenApi
	{
		private readonly IElbaEndpoint elba;

		public OneTimeTokenApi(IElbaEndpoint elba)
		{
			this.elba = elba;
		}

		public Task<CreateLoginLinkResult> GenerateToken()
		{
			return elba.Get("AccessControl/MobileOneTimeToken/GenerateForUser").ExecuteAsync<CreateLoginLinkResult>();
		}
	}
}
