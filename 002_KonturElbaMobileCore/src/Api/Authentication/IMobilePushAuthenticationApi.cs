/*
 * Answers a pending push sign-in, identified by its saga token, by granting or refusing access.
 */
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.Core.Api.Authentication
{
	public interface IMobilePushAuthenticationApi
	{
		Task<MobilePushApproveResult> ApprovePushAuthentication(string sagaToken, bool accessGranted);
	}
}
