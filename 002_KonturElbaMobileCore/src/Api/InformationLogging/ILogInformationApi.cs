/*
 * Sends one information-logging request to the server asynchronously.
 */
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.InformationLogging;

namespace Kontur.Elba.Mobile.Core.Api.InformationLogging
{
	public interface ILogInformationApi
	{
		Task SendInfo(MobileLogInformationRequest information);
	}
}
