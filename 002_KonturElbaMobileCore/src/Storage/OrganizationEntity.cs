/*
 * Base for stored records that belong to one organization.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public abstract class OrganizationEntity : Entity
    {
        public Guid OrganizationId { get; set; }
    }
}
