/*
 * Queued command holding the id of a newly created document.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class CreateDocumentCommand : CommandWithId
    {
        public CreateDocumentCommand(Guid id) : base(id)
        {
        }
    }
}
