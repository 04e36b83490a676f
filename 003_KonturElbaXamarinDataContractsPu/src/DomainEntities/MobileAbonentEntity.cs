/*
 * Abstract base that adds an AbonentId Guid to MobileEntity's common fields.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public abstract class MobileAbonentEntity : MobileEntity
    {
        public Guid AbonentId { get; set; }
    }
}
