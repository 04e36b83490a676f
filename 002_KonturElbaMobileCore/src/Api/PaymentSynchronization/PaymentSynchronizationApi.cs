/*
 * Dismisses the bank-integration-terminated warning on the server with a single POST.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Network;

namespace Kontur.Elba.Mobile.Core.Api.PaymentSynchronization
{
    public class PaymentSynchronizationApi : IPaymentSynchronizationApi
    {
        private readonly IElbaEndpoint elbaEndpoint;

        public PaymentSynchronizationApi(IElbaEndpoint elbaEndpoint)
        {
            this.elbaEndpoint = elbaEndpoint;
        }

        public Task CloseBankIntegrationTerminatedWarningMessage()
        {
            // The request has no body, query string or organization id, so the dismissal applies
            // to whatever scope the server takes from the session.
            return HttpHelpers.PostTo(elbaEndpoint, "MobilePaymentSynchronization/CloseBankIntegrationTerminatedWarningMessage")
                              .ExecuteAsync();
        }
    }
}
