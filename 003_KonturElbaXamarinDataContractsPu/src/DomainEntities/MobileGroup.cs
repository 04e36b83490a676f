/*
 * Named organization-owned group, classified by a MobileGroupType value.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public class MobileGroup : MobileOrganizationEntity
    {
        public string Name { get; set; }

        public MobileGroupType Type { get; set; }
    }
}
