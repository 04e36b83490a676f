/*
 * Fetches the portal id from the server, wrapped in a result object.
 */
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.Core.Api
{
	public interface IMobileGetPortalIdApi
	{
		Task<MobileGetPortalIdResult> GetPortalId();
	}
}
