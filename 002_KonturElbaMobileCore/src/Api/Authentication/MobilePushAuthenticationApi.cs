/*
 * Sends the user's approve or deny decision for a pending push login, identified by its saga
 * token, and returns the server's result.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.Core.Api.Authentication
{
	public class MobilePushAuthenticationApi : IMobilePushAuthenticationApi
	{
		private readonly IElbaEndpoint elba;

		public MobilePushAuthenticationApi(IElbaEndpoint elba)
		{
			this.elba = elba;
		}

		public Task<MobilePushApproveResult> ApprovePushAuthentication(string sagaToken, bool accessGranted)
		{
			// accessGranted is sent as the string "True" or "False" produced by bool.ToString().
			return elba.PostTo("MobilePushAuthentication/ApprovePushAuthentication")
				.WithQuery("sagaToken", sagaToken)
				.WithQuery("accessGranted", accessGranted.ToString())
				.ExecuteAsync<MobilePushApproveResult>();
		}
	}
}
