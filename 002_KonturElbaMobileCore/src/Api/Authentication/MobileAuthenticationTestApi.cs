/*
 * Reports whether the current server session is alive. Authentication failures and server web
 * errors count as a dead session and return false instead of throwing.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Network;

namespace Kontur.Elba.Mobile.Core.Api.Authentication
{
	public class MobileAuthenticationTestApi : IMobileAuthenticationTestApi
	{
		private readonly IElbaEndpoint elba;

		public MobileAuthenticationTestApi(IElbaEndpoint elba)
		{
			this.elba = elba;
		}

		public async Task<bool> SessionIsAlive()
		{
			// Any other exception type still propagates to the caller.
			try
			{
				return await elba.Get("MobileAuthenticationTest/SessionIsAlive").ExecuteAsync<bool>().ConfigureAwait(false);
			}
			catch (Exceptions.AuthenticationException)
			{
				return false;
			}
			catch (ElbaWebException)
			{
				return false;
			}
		}
	}
}
