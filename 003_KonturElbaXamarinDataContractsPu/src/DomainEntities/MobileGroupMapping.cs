/*
 * Links an entity by EntityId to a group of a given type; GroupId is nullable.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public class MobileGroupMapping : MobileOrganizationEntity
    {
        public MobileGroupType Type { get; set; }

        public Guid? GroupId { get; set; }

        public Guid EntityId { get; set; }
    }
}
