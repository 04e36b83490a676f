/*
 * Abstract base that adds a UserId Guid to MobileEntity's common fields.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public abstract class MobileUserEntity : MobileEntity
    {
        public Guid UserId { get; set; }
    }
}
