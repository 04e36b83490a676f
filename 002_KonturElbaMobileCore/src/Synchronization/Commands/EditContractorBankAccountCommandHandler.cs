/*
 * Publishes a locally stored contractor bank account to the server for both create and save
 * commands. Each overload passes the id and organization to DoExecute. DoExecute selects that
 * organization in the shared scope, loads the ContractorBankAccount and sends it through the
 * contractor bank accounts API.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Kontur.Elba.Mobile.Core.Api.BankAccounts;
    using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
    using Kontur.Elba.Mobile.Core.Storage;
    using System;
    using System.Threading.Tasks;

    public class EditContractorBankAccountCommandHandler : ISynchronizationCommandHandler<CreateContractorBankAccountCommand>, ISynchronizationCommandHandler<SaveContractorBankAccountCommand>
    {
        private readonly IContractorBankAccountsApi bankAccountApi;
        private readonly SelectedOrganizationScopeSingleton selectedOrganizationScope;

        public EditContractorBankAccountCommandHandler(IContractorBankAccountsApi bankAccountApi, SelectedOrganizationScopeSingleton selectedOrganizationScope)
        {
            this.bankAccountApi = bankAccountApi;
            this.selectedOrganizationScope = selectedOrganizationScope;
        }

        public Task Execute(CreateContractorBankAccountCommand command)
        {
            return this.DoExecute(command.Id, command.OrganizationId);
        }

        public Task Execute(SaveContractorBankAccountCommand command)
        {
            return this.DoExecute(command.Id, command.OrganizationId);
        }

        private Task DoExecute(Guid subjectId, Guid organizationId)
        {
            // This is done first because the lookup reads from the organization selected here.
            this.selectedOrganizationScope.ChangeOrganization(organizationId);

            var account = this.selectedOrganizationScope.GetByIdOrDefault<ContractorBankAccount>(subjectId);
            if (account != null)
            {
                return this.bankAccountApi.PublishBankAccount(account);
            }
            // If the account is missing locally, the method finishes without publishing, so the
            // queue removes the task.
            return Task.FromResult(true);
        }
    }
}
