/*
 * Base for full-text search rows, which carry an id, an owning organization and the text to be
 * searched.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public abstract class FulltextEntity : IFulltextEntity
    {
        public Guid Id { get; set; }

        /// <inheritdoc />
        public Guid OrganizationId { get; set; }

        /// <inheritdoc />
        public string SearchText { get; set; }
    }
}
