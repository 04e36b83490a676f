/*
 * Queued command holding only the id of a recognition to complete.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class CompleteRecognitionCommand : CommandWithId
    {
        public CompleteRecognitionCommand(Guid id) : base(id) { }
    }
}
