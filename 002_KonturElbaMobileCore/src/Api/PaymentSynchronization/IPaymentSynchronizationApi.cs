/*
 * Tells the server to close the bank-integration-terminated warning message.
 */
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Api.PaymentSynchronization
{
    public interface IPaymentSynchronizationApi
    {
        Task CloseBankIntegrationTerminatedWarningMessage();
    }
}
