/*
 * Asks the server to delete a bank account by the command's id and organization. It logs an error
 * when the server reports anything other than Ok.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Elba.Mobile.Core.Api.BankAccounts;
    using Elba.Mobile.Core.Logging;
    using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Documents;
    using System.Threading.Tasks;

    public class DeleteBankAccountCommandHandler : ISynchronizationCommandHandler<DeleteBankAccountCommand>
    {
        private readonly IBankAccountsApi bankAccountApi;
        private readonly ILog log;

        public DeleteBankAccountCommandHandler(IBankAccountsApi bankAccountApi, ILog log)
        {
            this.bankAccountApi = bankAccountApi;
            this.log = log;
        }

        public async Task Execute(DeleteBankAccountCommand command)
        {
            var response = await bankAccountApi.DeleteBankAccount(command.Id, command.OrganizationId);
            // A refusal is only logged, not thrown, so the queue still deletes the task and never
            // retries it.
            if (response != BankAccountDeleteResult.Ok)
            {
                this.log.Error("server could not delete bank account {0}. INCREMENT SERVER REVISION TO RESTORE CONSISTENCY", command.Id);
            }
        }
    }
}
