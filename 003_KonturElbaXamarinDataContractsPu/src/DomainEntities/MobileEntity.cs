/*
 * Abstract root for entities, holding Id, a Deleted flag, a long Revision, a Created DateTime and
 * Updated stored as a long rather than a date.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public abstract class MobileEntity
    {
        public Guid Id { get; set; }

        public bool Deleted { get; set; }

        public long Revision { get; set; }

        public DateTime Created { get; set; }

        public long Updated { get; set; }
    }
}
