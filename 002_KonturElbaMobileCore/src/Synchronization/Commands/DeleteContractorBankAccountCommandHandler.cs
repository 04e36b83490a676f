/*
 * Asks the server to delete a contractor bank account through the contractor bank accounts API. It
 * logs an error when the result is anything but Ok.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Elba.Mobile.Core.Api.BankAccounts;
    using Elba.Mobile.Core.Logging;
    using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Documents;
    using System.Threading.Tasks;

    public class DeleteContractorBankAccountCommandHandler : ISynchronizationCommandHandler<DeleteContractorBankAccountCommand>
    {
        private readonly IContractorBankAccountsApi bankAccountApi;
        private readonly ILog log;

        public DeleteContractorBankAccountCommandHandler(IContractorBankAccountsApi bankAccountApi, ILog log)
        {
            this.bankAccountApi = bankAccountApi;
            this.log = log;
        }

        public async Task Execute(DeleteContractorBankAccountCommand command)
        {
            var response = await bankAccountApi.DeleteBankAccount(command.Id, command.OrganizationId);
            // Only logging here lets the queue delete the task as done, so a refused delete is not
            // retried.
            if (response != BankAccountDeleteResult.Ok)
            {
                this.log.Error("server could not delete bank account {0}. INCREMENT SERVER REVISION TO RESTORE CONSISTENCY", command.Id);
            }
        }
    }
}
