/*
 * Base for stored entities that carry their owning abonent's identifier.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public abstract class AbonentEntity : Entity
    {
        public Guid AbonentId { get; set; }
    }
}
