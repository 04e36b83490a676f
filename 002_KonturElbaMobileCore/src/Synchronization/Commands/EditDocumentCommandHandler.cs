/*
 * Publishes a locally stored document together with its line items, for both create and save
 * commands. Both overloads call ExecuteInternal, which selects the command's organization in the
 * shared scope and loads the document. It then loads every DocumentItem whose DocumentId matches
 * and sends both to the documents API in one call.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Elba.Mobile.Core.Api.Documents;
    using Elba.Mobile.Core.DomainModel.Documents;
    using Elba.Mobile.Core.Storage;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    public class EditDocumentCommandHandler : ISynchronizationCommandHandler<CreateDocumentCommand>, ISynchronizationCommandHandler<SaveDocumentCommand>
    {
        private readonly IDocumentsApi documentsApi;
        private readonly SelectedOrganizationScopeSingleton selectedOrganizationScope;

        public EditDocumentCommandHandler(IDocumentsApi documentsApi, SelectedOrganizationScopeSingleton selectedOrganizationScope)
        {
            this.documentsApi = documentsApi;
            this.selectedOrganizationScope = selectedOrganizationScope;
        }

        private Task ExecuteInternal(Guid id, Guid organizationId)
        {
            // Both lookups below read from the organization selected here.
            this.selectedOrganizationScope.ChangeOrganization(organizationId);

            var subject = this.selectedOrganizationScope.GetByIdOrDefault<Document>(id);
            if (subject == null)
            {
                // If the document is gone locally, the method finishes without publishing so the
                // queue drops the task.
                return Task.FromResult(true);
            }

            // The items are materialized into an array before the call, so a document with no
            // items sends an empty array.
            var items = this.selectedOrganizationScope.Select<DocumentItem>().Where(x => x.DocumentId == id).ToArray();
            return this.documentsApi.PublishDocument(subject, items);
        }

        public Task Execute(CreateDocumentCommand command)
        {
            return this.ExecuteInternal(command.Id, command.OrganizationId);
        }

        public Task Execute(SaveDocumentCommand command)
        {
            return this.ExecuteInternal(command.Id, command.OrganizationId);
        }
    }
}
