/*
 * Queued command holding the id of a document to delete.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class DeleteDocumentCommand : CommandWithId
    {
        public DeleteDocumentCommand(Guid id) : base(id) {
            Id = id;
        }
    }
}
