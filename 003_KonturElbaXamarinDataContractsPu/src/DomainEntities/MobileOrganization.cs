/*
 * Abonent-owned organization profile holding short and full names, registration codes, three sets
 * of surname, name and patronymic fields, legal form, tax scheme, region flag, OKVED and IFNS
 * code. The address is kept both as free text and as a structured MobileAddressInfo. Registration
 * and closing dates are optional.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public class MobileOrganization : MobileAbonentEntity
    {
        public string OrganizationShortName { get; set; }

        public string OrganizationFullName { get; set; }

        public string Phone { get; set; }

        public string Inn { get; set; }

        public string Kpp { get; set; }

        public string Ogrn { get; set; }

        public string Okpo { get; set; }

        /// <summary>
        /// Person name split into three strings; the accountant and boss sets below follow the same
        /// pattern.
        /// </summary>
        public string Surname { get; set; }

        public string Name { get; set; }

        public string Patronymic { get; set; }

        public string IpCertificateOfStateRegistration { get; set; }

        /// <summary>
        /// Free-text address; AddressInfo holds the structured form, and nothing here keeps the two
        /// in step.
        /// </summary>
        public string BusinessAddress { get; set; }

        public bool RegionAssigned { get; set; }

        public string AccountantSurname { get; set; }

        public string AccountantName { get; set; }

        public string AccountantPatronymic { get; set; }

        public string BossSurname { get; set; }

        public string BossName { get; set; }

        public string BossPatronymic { get; set; }

        public MobileLegalFormType LegalForm { get; set; }

        public MobileTaxData TaxScheme { get; set; }

        public string PostOfTheBoss { get; set; }

        /// <summary>
        /// Nullable, as is ClosingDate, so both may be absent.
        /// </summary>
        public DateTime? RegistrationDate { get; set; }

        public string Okved { get; set; }

        public MobileAddressInfo AddressInfo { get; set; }

        public DateTime? ClosingDate { get; set; }

        public string IfnsCode { get; set; }
    }
}
