/*
 * Publishes a locally stored bank account to the server for both create and save commands. Both
 * overloads pass the id and organization to DoExecute. DoExecute switches the shared
 * selected-organization scope, loads the account and calls the API. An account already gone from
 * local storage is skipped.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Kontur.Elba.Mobile.Core.Api.BankAccounts;
    using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
    using Kontur.Elba.Mobile.Core.Storage;
    using System;
    using System.Threading.Tasks;

    public class EditBankAccountCommandHandler : ISynchronizationCommandHandler<CreateBankAccountCommand>, ISynchronizationCommandHandler<SaveBankAccountCommand>
    {
        private readonly IBankAccountsApi bankAccountApi;
        private readonly SelectedOrganizationScopeSingleton selectedOrganizationScope;

        public EditBankAccountCommandHandler(IBankAccountsApi bankAccountApi, SelectedOrganizationScopeSingleton selectedOrganizationScope)
        {
            this.bankAccountApi = bankAccountApi;
            this.selectedOrganizationScope = selectedOrganizationScope;
        }

        public Task Execute(CreateBankAccountCommand command)
        {
            return this.DoExecute(command.Id, command.OrganizationId);
        }

        public Task Execute(SaveBankAccountCommand command)
        {
            return this.DoExecute(command.Id, command.OrganizationId);
        }

        private Task DoExecute(Guid subjectId, Guid organizationId)
        {
            // This must run before the lookup so the account comes from this organization's data.
            this.selectedOrganizationScope.ChangeOrganization(organizationId);

            var account = this.selectedOrganizationScope.GetByIdOrDefault<BankAccount>(subjectId);
            if (account != null)
            {
                return this.bankAccountApi.PublishBankAccount(account);
            }
            // A completed task for a missing account lets the queue delete the task rather than
            // retry it.
            return Task.FromResult(true);
        }
    }
}
