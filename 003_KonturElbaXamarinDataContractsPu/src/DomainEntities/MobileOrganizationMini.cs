/*
 * Reduced organization view with legal form, names, INN and KPP. It derives from
 * MobileAbonentEntity directly, not from MobileOrganization, so the two types share only base
 * fields.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public class MobileOrganizationMini : MobileAbonentEntity
    {
        public MobileLegalFormType LegalForm { get; set; }

        public string Kpp { get; set; }

        public string OrganizationShortName { get; set; }

        public string OrganizationFullName { get; set; }

        public string Inn { get; set; }

        public string Surname { get; set; }

        public string Name { get; set; }

        public string Patronymic { get; set; }
    }
}
