/*
 * Light organization record in the OrganizationMini table: names, Inn, Kpp and legal form, without
 * the tariff, sync or JSON-backed data that Organization holds.
 */
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.DomainModel.Organizations
{
    [Table("OrganizationMini")]
    public class OrganizationMini : AbonentEntity
    {
        public string OrganizationShortName { get; set; }
        public string OrganizationFullName { get; set; }
        public string Inn { get; set; }
        public string Kpp { get; set; }
        public string Surname { get; set; }
        public string Name { get; set; }
        public string Patronymic { get; set; }
        public MobileLegalFormType LegalForm { get; set; }
    }
}
