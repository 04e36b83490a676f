/*
 * Stored row in the KdrLine table for one line with its document and operation codes, date, sums,
 * currency, contractor and bank account links, tax fields and integration flags. Optional links
 * and tax details use nullable types, so null means the value is absent. Define registers a
 * composite index on OrganizationId and RemoteRevision for this table.
 */
namespace Kontur.Elba.Mobile.Core.DomainModel
{
    using System;

    using Business.KdrLines;

    using Storage;

    using Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

    [Table("KdrLine")]
    public class KdrLine : OrganizationEntity, IDefineIndexes<KdrLine>, IDefineIndexes
    {
        public DateTime Updated { get; set; }

        public string KdrDocumentTypeCode { get; set; }

        public string DocumentNumber { get; set; }

        public string OperationTypeCode { get; set; }

        public string OperationTypeDescription { get; set; }

        public MobileFormOfMoney FormOfMoney { get; set; }

        public bool IsCredit { get; set; }

        public DateTime Date { get; set; }

        public decimal Sum { get; set; }

        public string Description { get; set; }

        public string OtherTypeContractorName { get; set; }

        public Guid? ContractorId { get; set; }

        public Guid? BankAccountId { get; set; }

        public Guid? ContractorBankAccountId { get; set; }

        public decimal TaxSum { get; set; }

        public decimal FeeSum { get; set; }

        public bool FromBankIntegration { get; set; }

        public bool FromCashIntegration { get; set; }

        public long RemoteUpdated { get; set; }

        public string CurrencyCharCode { get; set; }

        public string Appendix { get; set; }

        public bool CanGetRelations { get; set; }

        public string BankNameDative { get; set; }

        public MobileTaxType? TaxType { get; set; }

        public MobileContributionPaymentSubtype? ContributionSubtype { get; set; }

        public MobilePenaltyType? PenaltyType { get; set; }

        public Xamarin.DataContracts.CrossplatformEnums.PaymentTaxScheme TaxScheme { get; set; }

        public string FakeFieldForUpdates4 { get; set; }

        public int? ContributionYear { get; set; }

        /// <summary>
        /// The index is on the OrganizationId and RemoteRevision pair, in that order, so lookups by
        /// organization, alone or together with revision, can use it.
        /// </summary>
        public void Define(Storage.IndexFactory.IndexBuilder<KdrLine> builder)
        {
            builder.Index(x => x.OrganizationId, x => x.RemoteRevision);
        }
    }
}
