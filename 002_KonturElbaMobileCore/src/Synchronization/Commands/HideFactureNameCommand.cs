/*
 * Queued command carrying a product name to hide from autocomplete.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;

    public class HideFactureNameCommand : ISynchronizationCommand
    {
        public string Name { get; }

        public HideFactureNameCommand(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The key is built from the name, so repeated hides of one name collapse into one task.
        /// </summary>
        public string Key => this.GetType() + "_" + this.Name;

        public Guid OrganizationId { get; set; }
    }
}
