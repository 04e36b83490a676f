/*
 * Stores a reminder row for an organization, optionally linked to a document.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    [Table(nameof(Reminder))]
    public class Reminder : OrganizationEntity
    {
        public Guid? DocumentId { get; set; }
    }
}
