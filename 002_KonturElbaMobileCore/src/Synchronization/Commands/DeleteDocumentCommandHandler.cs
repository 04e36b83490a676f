/*
 * Deletes a document on the server by the command's id and organization id. The API's task is
 * returned, so its failures reach the queue.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Elba.Mobile.Core.Api.Documents;
    using System.Threading.Tasks;

    public class DeleteDocumentCommandHandler : ISynchronizationCommandHandler<DeleteDocumentCommand>
    {
        private readonly IDocumentsApi documentsApi;

        public DeleteDocumentCommandHandler(IDocumentsApi documentsApi)
        {
            this.documentsApi = documentsApi;
        }

        public Task Execute(DeleteDocumentCommand command)
        {
            return this.documentsApi.DeleteDocument(command.Id, command.OrganizationId);
        }
    }
}
