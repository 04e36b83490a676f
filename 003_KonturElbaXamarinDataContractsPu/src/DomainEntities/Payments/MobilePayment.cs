using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments
{
    /// <summary>
    /// Money movement of an organization. IsCredit gives the direction, and Sum is the amount.
    /// </summary>
    public class MobilePayment : MobileOrganizationEntity
    {
        /// <summary>
        /// Null for payments with no contractor, such as those that use OtherTypeContractorName.
        /// </summary>
        public Guid? ContractorId { get; set; }

        public Guid? BankAccountId { get; set; }

        public Guid? ContractorBankAccountId { get; set; }

        public MobileFormOfMoney FormOfMoney { get; set; }

        public bool IsCredit { get; set; }

        public DateTime Date { get; set; }

        public decimal Sum { get; set; }

        /// <summary>
        /// Tax and fee amounts are stored apart from Sum.
        /// </summary>
        public decimal TaxSum { get; set; }

        public decimal FeeSum { get; set; }

        public string Description { get; set; }

        public string Appendix { get; set; }

        public string OperationTypeDescription { get; set; }

        public string OperationTypeCode { get; set; }

        public string OtherTypeContractorName { get; set; }

        public string KdrDocumentTypeCode { get; set; }

        public string DocumentNumber { get; set; }

        /// <summary>
        /// FromBankIntegration and FromCashIntegration mark imported payments, as opposed to ones
        /// entered by hand.
        /// </summary>
        public bool FromBankIntegration { get; set; }

        public bool FromCashIntegration { get; set; }

        public string BankNameDative { get; set; }

        public MobileContractorType ContractorType { get; set; }

        /// <summary>
        /// Null or empty is taken to mean the base currency, since no currency is required.
        /// </summary>
        public string CurrencyCharCode { get; set; }

        /// <summary>
        /// <c>true</c>, если для этого платежа можно получить связи 
        /// с накладными и т.п.
        /// В оффлайне всегда false,
        /// поскольку их нет
        /// </summary>
        public bool CanGetRelations { get; set; }

        /// <summary>
        /// Вид налогового платежа в платёжном поручении. Не null только для исходящих налоговых платежей
        /// </summary>
        public MobileTaxType? TaxType { get; set; }

        /// <summary>
        /// Подтип платежа по страховым взносам
        /// </summary>
        public MobileContributionPaymentSubtype? ContributionSubtype { get; set; }

        /// <summary>
        /// Вид пени или штрафа. Не null только для исходящего пени или штрафа в платёжном поручении
        /// </summary>
        public MobilePenaltyType? PenaltyType { get; set; }

        /// <summary>
        /// Для какой системы налогов сделан бюджетный платеж
        /// </summary>
        public PaymentTaxScheme TaxScheme { get; set; }

        /// <summary>
        /// Отчетный год, за который совершен данный платеж
        /// </summary>
        public int? ContributionYear { get; set; }
    }
}
