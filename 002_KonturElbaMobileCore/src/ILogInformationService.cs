/*
 * Reports an information event by its type. It returns void, not a Task.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.InformationLogging;

namespace Kontur.Elba.Mobile.Core
{
	public interface ILogInformationService
	{
		void SendInfo(MobileInformationEventType eventType);
	}
}
