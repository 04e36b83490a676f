/*
 * Base for queued commands that name one entity by id.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public abstract class CommandWithId : ISynchronizationCommand
    {
        public Guid Id { get; protected set; }

        protected CommandWithId(Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// The key is the type's full name, "_", then the id. The queue replaces a pending task
        /// that has an equal key and type.
        /// </summary>
        public string Key => this.GetType() + "_" + Id;

        public Guid OrganizationId { get; set; }
    }
}
