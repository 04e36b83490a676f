/*
 * Deletes a Kdr line on the server by the command's id and organization id. Errors from the API
 * call propagate to the queue.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Elba.Mobile.Core.Api.KdrLines;
    using System.Threading.Tasks;

    public class DeleteKdrLineCommandHandler : ISynchronizationCommandHandler<DeleteKdrLineCommand>
    {
        private readonly IKdrLineApi kdrLineApi;

        public DeleteKdrLineCommandHandler(IKdrLineApi kdrLineApi)
        {
            this.kdrLineApi = kdrLineApi;
        }

        public Task Execute(DeleteKdrLineCommand command)
        {
            return this.kdrLineApi.DeleteKdrLine(command.Id, command.OrganizationId);
        }
    }
}
