using System;

namespace Kontur.Elba.Mobile.Core.Storage
{
    /// <summary>
    /// A row of a full-text table.
    /// </summary>
    public interface IFulltextEntity
    {
        Guid Id { get; set; }

        /// <summary>
        /// The organization the row belongs to.
        /// </summary>
        Guid OrganizationId { get; set; }

        /// <summary>
        /// The text the full-text search matches against.
        /// </summary>
        string SearchText { get; set; }
    }
}
