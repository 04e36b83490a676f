/*
 * Activation observer that reports one app-activation event. Each time OnActivate is called
 * through the IObserveActivation contract, it forwards MobileInformationEventType.ActivatingApp to
 * the injected LogInformationService. It keeps no state beyond that service.
 */
namespace Kontur.Elba.Mobile.Core.Infrastructure
{
    using Kontur.Elba.Mobile.Core.Common;
    using Kontur.Elba.Mobile.Core.Observers;
    using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
    using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.InformationLogging;

    public class LogInformationOnActivation : IObserveActivation
    {
        private readonly LogInformationService logInformationService;

        public LogInformationOnActivation(LogInformationService logInformationService)
        {
            this.logInformationService = logInformationService;
        }

        public void OnActivate()
        {
            this.logInformationService.SendInfo(MobileInformationEventType.ActivatingApp);
        }
    }
}
