/*
 * Holds one organization's requisites, tariff and sync state in the Organization table. The
 * [Ignore] properties are computed views over other properties. Three Fullname properties split
 * into and rebuild from Name, Surname and Patronymic properties. Several object or array
 * properties are kept as JSON text in paired string properties such as BalanceDataValue or
 * PaymentPurposesValue. Each JSON getter deserializes again on every read, so a change to a
 * returned object is stored only when it is assigned back through the setter.
 */
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using System;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.DomainModel.Organizations
{
    /// <summary>
    /// Id is inherited from AbonentEntity; OrganizationRepository looks rows up by the current
    /// organization id, so a row's Id equals that organization's id.
    /// </summary>
    [Table("Organization")]
    public class Organization : AbonentEntity, IUpdateTableSchemeWithoutRecreate
    {
        public string Okved { get; set; }
        public string IfnsCode { get; set; }
        public DateTime? LastUpdate { get; set; }
        public decimal UsnTax { get; set; }
        public bool Paid { get; set; }
        public bool MustPayTradingFee { get; set; }
        public bool ShowTasks { get; set; }
        public bool HasEmployees { get; set; }
        public string OrganizationShortName { get; set; }
        public string OrganizationFullName { get; set; }
        public string Phone { get; set; }
        public string Inn { get; set; }
        public string Kpp { get; set; }
        public string Ogrn { get; set; }
        public string Okpo { get; set; }
        public string Surname { get; set; }
        public string Name { get; set; }
        public string Patronymic { get; set; }
        public string BusinessAddress { get; set; }
        public bool RegionAssigned { get; set; }
        public string IpCertificateOfStateRegistration { get; set; }
        public MobileLegalFormType LegalForm { get; set; }
        public string AccountantSurname { get; set; }
        public string AccountantName { get; set; }
        public string AccountantPatronymic { get; set; }
        public string BossSurname { get; set; }
        public string BossName { get; set; }
        public string BossPatronymic { get; set; }
        /// <summary>
        /// JSON text behind BalanceDelta; TaxDataValue, BankSyncDataValue and CashSyncDataValue
        /// below play the same role for their [Ignore] companions, whose setters write them.
        /// </summary>
        public string BalanceDataValue { get; set; }
        public string TaxDataValue { get; set; }
        public string BankSyncDataValue { get; set; }
        public string CashSyncDataValue { get; set; }
        public DateTime PaidTill { get; set; }
        public MobileTariffLevel TariffLevel { get; set; }
        public string CurrentTariff { get; set; }
        public int OrganizationCount { get; set; }
        public bool DemoUser { get; set; }
        public bool InnLocked { get; set; }
        public bool IsTrial { get; set; }
        public bool IsNewIpReward { get; set; }
        public string InnLockedReason { get; set; }
        public bool IsStampOrSignsUploaded { get; set; }
        public string LetterSignature { get; set; }
        public bool SendBillsWithQrCode { get; set; }
        public string WebsiteUrl { get; set; }
        public bool BankSyncOn { get; set; }
        public bool HaveAllRequisitesForSimpleDocuments { get; set; }
        public bool CanGetNewOrganizationBonus { get; set; }

        /// <summary>
        /// ФИО организации (ФИО ИП)
        /// </summary>
        [Ignore]
        public Fullname FioFullname
        {
            // Builds a new Fullname from the three name properties on each read, so editing the
            // returned object changes nothing here; assign a whole Fullname to the setter instead.
            get
            {
                return new Fullname
                {
                    Name = Name,
                    Surname = Surname,
                    Patronymic = Patronymic
                };
            }
            // Copies all three parts, so a part left empty in value overwrites the stored one too.
            set
            {
                Name = value.Name;
                Patronymic = value.Patronymic;
                Surname = value.Surname;
            }
        }

        [Ignore]
        public Fullname BossFullname
        {
            // Same scheme as FioFullname, over the BossName, BossSurname and BossPatronymic
            // properties.
            get
            {
                return new Fullname
                {
                    Name = BossName,
                    Surname = BossSurname,
                    Patronymic = BossPatronymic
                };
            }
            set
            {
                BossName = value.Name;
                BossPatronymic = value.Patronymic;
                BossSurname = value.Surname;
            }
        }

        [Ignore]
        public Fullname AccountantFullname
        {
            // Same scheme, over the Accountant name properties.
            get
            {
                return new Fullname
                {
                    Name = AccountantName,
                    Surname = AccountantSurname,
                    Patronymic = AccountantPatronymic
                };
            }
            set
            {
                AccountantName = value.Name;
                AccountantPatronymic = value.Patronymic;
                AccountantSurname = value.Surname;
            }
        }

        [Ignore]
        public MobileBalanceDelta BalanceDelta
        {
            // A null or empty BalanceDataValue yields a fresh default MobileBalanceDelta.
            // Otherwise the JSON is deserialized anew, giving a separate object on each read.
            get
            {
                if (!string.IsNullOrEmpty(BalanceDataValue))
                    return JsonSerializer.Deserialize<MobileBalanceDelta>(BalanceDataValue);
                return new MobileBalanceDelta();
            }
            // Replaces the stored JSON with the whole serialized value; nothing is merged with the
            // previous content.
            set { BalanceDataValue = JsonSerializer.SerializeToString(value); }
        }

        [Ignore]
        public MobileTaxData TaxData
        {
            // An empty TaxDataValue gives a default MobileTaxData.
            get
            {
                if (!string.IsNullOrEmpty(TaxDataValue))
                    return JsonSerializer.Deserialize<MobileTaxData>(TaxDataValue);
                return new MobileTaxData();
            }
            set { TaxDataValue = JsonSerializer.SerializeToString(value); }
        }

        [Ignore]
        public MobileBankSyncData[] BankSyncData
        {
            // An empty BankSyncDataValue gives a zero-length array, so a loop over the result runs
            // zero times instead of meeting null.
            get
            {
                if (!string.IsNullOrEmpty(BankSyncDataValue))
                    return JsonSerializer.Deserialize<MobileBankSyncData[]>(BankSyncDataValue);
                return new MobileBankSyncData[0];
            }
            set { BankSyncDataValue = JsonSerializer.SerializeToString(value); }
        }

        [Ignore]
        public MobileCashSyncData[] CashSyncData
        {
            // Same rule as BankSyncData: an empty CashSyncDataValue gives a zero-length array.
            get
            {
                if (!string.IsNullOrEmpty(CashSyncDataValue))
                    return JsonSerializer.Deserialize<MobileCashSyncData[]>(CashSyncDataValue);
                return new MobileCashSyncData[0];
            }
            set { CashSyncDataValue = JsonSerializer.SerializeToString(value); }
        }

        public string PostOfTheBoss { get; set; }
        public int DocumentsCountWithDeleted { get; set; }
        
        public DateTime? RegistrationDate { get; set; }
        public bool RegistrationDateLocked { get; set; }
        public DateTime? LastSyncServerDate { get; set; }

        [Ignore]
        public MobileAddressInfo AddressInfo
        {
            // Backed by MobileAddressInfoValue, declared just below; empty text gives a default
            // MobileAddressInfo.
            get
            {
                if (!string.IsNullOrEmpty(MobileAddressInfoValue))
                    return JsonSerializer.Deserialize<MobileAddressInfo>(MobileAddressInfoValue);
                return new MobileAddressInfo();
            }
            set { MobileAddressInfoValue = JsonSerializer.SerializeToString(value); }
        }

        /// <summary>
        /// Stored JSON for AddressInfo.
        /// </summary>
        public string MobileAddressInfoValue { get; set; }
        public DateTime? ClosingDate { get; set; }

        public bool IsSendMailFromUserEmail { get; set; }
        public string UserEmail { get; set; }

        public MobileCertificateType? SelectedCertificateType { get; set; }

        public MobileSpecialOfferAppearanceType SpecialOfferAppearanceType { get; set; }
        /// <summary>
        /// JSON text behind SpecialOfferPeriod.
        /// </summary>
        public string SpecialOfferPeriodValue { get; set; }
        [Ignore]
        public MobilePeriod SpecialOfferPeriod
        {
            // An empty SpecialOfferPeriodValue gives a new MobilePeriod instead of null.
            get
            {
                if (!string.IsNullOrEmpty(SpecialOfferPeriodValue))
                    return JsonSerializer.Deserialize<MobilePeriod>(SpecialOfferPeriodValue);
                return new MobilePeriod();
            }
            set { SpecialOfferPeriodValue = JsonSerializer.SerializeToString(value); }
        }
        /// <summary>
        /// JSON text behind PaymentPurposes.
        /// </summary>
        public string PaymentPurposesValue { get; set; }
        [Ignore]
        public MobileOperationTypeHint[] PaymentPurposes
        {
            // An empty PaymentPurposesValue gives a zero-length array. Each read deserializes a
            // new array, so edits to its elements must be written back through the setter to be
            // stored.
            get
            {
                if (!string.IsNullOrEmpty(PaymentPurposesValue))
                    return JsonSerializer.Deserialize<MobileOperationTypeHint[]>(PaymentPurposesValue);
                return new MobileOperationTypeHint[0];
            }
            set { PaymentPurposesValue = JsonSerializer.SerializeToString(value); }
        }
    }
}
