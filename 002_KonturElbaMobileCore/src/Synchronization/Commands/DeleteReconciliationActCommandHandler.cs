/*
 * Deletes a reconciliation act on the server by the command's id and organization id. Any
 * exception from the API leaves the task queued.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Elba.Mobile.Core.Api.Reconciliation;
    using System.Threading.Tasks;

    public class DeleteReconciliationActCommandHandler : ISynchronizationCommandHandler<DeleteReconciliationActCommand>
    {
        private readonly IReconciliationApi reconciliationApi;

        public DeleteReconciliationActCommandHandler(IReconciliationApi reconciliationApi)
        {
            this.reconciliationApi = reconciliationApi;
        }

        public Task Execute(DeleteReconciliationActCommand command)
        {
            return this.reconciliationApi.Delete(command.Id, command.OrganizationId);
        }
    }
}
