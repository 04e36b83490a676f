/*
 * Key/value string entry whose abonent, organization and user scopes are each optional nullable
 * Guids, added on top of MobileEntity's fields.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public class MobileChosenOne : MobileEntity
    {
        public Guid? AbonentId { get; set; }

        public Guid? OrganizationId { get; set; }

        public Guid? UserId { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }
    }
}
