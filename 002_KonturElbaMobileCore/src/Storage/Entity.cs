/*
 * Base for stored records, with a primary-key Id, revision and creation fields, and a JSON
 * rendering for ToString.
 */
using System;
using Kontur.Elba.Mobile.Core.Serialization;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public abstract class Entity : IEntity
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        /// <summary>
        /// Marked with Ignore, so Deleted is kept in memory and is not mapped to a column.
        /// </summary>
        [Ignore]
        public bool Deleted { get; set; }

        public long RemoteRevision { get; set; }

        public DateTime Created { get; set; }

        public override string ToString()
        {
            try
            {
                return JsonSerializer.SerializeToString(this);
            }
            catch (Exception)
            {
                // Falls back to the default object text if JSON serialization throws.
                return base.ToString();
            }
        }
    }
}
