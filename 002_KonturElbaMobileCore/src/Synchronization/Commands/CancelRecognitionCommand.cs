/*
 * Queued command holding only the id of a recognition to cancel.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class CancelRecognitionCommand : CommandWithId
    {
        public CancelRecognitionCommand(Guid id) : base(id) { }
    }
}
