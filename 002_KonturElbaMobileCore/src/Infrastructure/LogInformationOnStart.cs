/*
 * Start observer that reports one app-opening event. Each time OnStart is called through the
 * IObserveOnStart contract, it passes MobileInformationEventType.OpeningApp to the injected
 * LogInformationService. It keeps no state beyond that service.
 */
namespace Kontur.Elba.Mobile.Core.Infrastructure
{
    using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.InformationLogging;
    using Kontur.Elba.Mobile.Core.Common;
    using Kontur.Elba.Mobile.Core.Observers;
    using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;

    public class LogInformationOnStart : IObserveOnStart
    {
        private readonly LogInformationService logInformationService;

        public LogInformationOnStart(LogInformationService logInformationService)
        {
            this.logInformationService = logInformationService;
        }

        public void OnStart()
        {
            this.logInformationService.SendInfo(MobileInformationEventType.OpeningApp);
        }
    }
}
