/*
 * Stored row in the FileCache table that carries a single file id.
 */
namespace Kontur.Elba.Mobile.Core.DomainModel
{
    using System;

    using Storage;

    [Table("FileCache")]
    public class FileCache : OrganizationEntity
    {
        public Guid FileId { get; set; }
    }
}
