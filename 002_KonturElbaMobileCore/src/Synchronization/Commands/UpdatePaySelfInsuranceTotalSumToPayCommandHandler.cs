/*
 * Sends the manually entered total sum for a self-insurance payment task, which may be null, to
 * the server under the command's task identity.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reports;

namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    public class UpdatePaySelfInsuranceTotalSumToPayCommandHandler : ISynchronizationCommandHandler<UpdatePaySelfInsuranceTotalSumToPayCommand>
    {
        private readonly ISelfInsuranceApi selfInsuranceApi;

        public UpdatePaySelfInsuranceTotalSumToPayCommandHandler(ISelfInsuranceApi selfInsuranceApi)
        {
            this.selfInsuranceApi = selfInsuranceApi;
        }

        public Task Execute(UpdatePaySelfInsuranceTotalSumToPayCommand command)
        {
            return selfInsuranceApi.SaveManualTotalSumToPay(command.TaskIdentity, command.TotalSum);
        }
    }
}
