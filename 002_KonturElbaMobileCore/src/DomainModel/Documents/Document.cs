/*
 * Keeps a document of an organization as a stored record. Besides number, date, type and status,
 * it links to a contractor, deal, bank accounts, consignee and principal. The image list and
 * custom placeholders are kept as JSON strings in their own columns and exposed through properties
 * marked Ignore, which deserialize on every read. Reading either one first writes an empty JSON
 * collection into a null or empty backing string. Deadline is a stored-nowhere view of
 * ExpirationDate. Define declares two composite indexes.
 */
using System;
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage;
using static Kontur.Elba.Mobile.Core.Storage.IndexFactory;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformTools;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.DomainModel.Documents
{
    [Table("Document")]
    public class Document : OrganizationEntity, IDefineIndexes<Document>
    {
        public DateTime? ExpirationDate { get; set; }
        public bool WasMarkedAsExpired { get; set; }
        public string Number { get; set; }
        public DateTime? Date { get; set; }
        public MobileDocumentType Type { get; set; }
        public MobileDocumentStatus? Status { get; set; }
        public bool IsBillContract { get; set; }
        public Guid? ContractorId { get; set; }
        public string Comment { get; set; }
        public string Title { get; set; }
        public Guid? DealId { get; set; }
        public Guid? BankAccountId { get; set; }
        public Guid? ContractorBankAccountId { get; set; }
        public bool WithNds { get; set; }

        public long LocalUpdated { get; set; }
        public long RemoteUpdated { get; set; }

        public Guid? ConsigneeId { get; set; }
        public Guid? ConsigneeBankAccountId { get; set; }
        public string PaymentDocumentNumber { get; set; }
        public DateTime? PaymentDocumentDate { get; set; }
        /// <summary>
        /// Unlike ContractorId, this is a non-nullable Guid, so an unset value is Guid.Empty rather
        /// than null.
        /// </summary>
        public Guid FromContractor { get; set; }
        public bool WithFacture { get; set; }
        public bool WithDiscount { get; set; }
        public bool IsPriceWithNds { get; set; }
        public string AcceptanceTypeTitle { get; set; }
        public string Employee { get; set; }
        public Guid? PrincipalId { get; set; }

        public string FakeFieldForUpdates7 { get; set; } = null;

        public string StateContractIdentifier { get; set; }
        public MobileSimplifiedDocumentStatus? SimplifiedDocumentStatus { get; set; }
        public bool WithRnpt { get; set; }

        [Ignore]
        public DateTime? Deadline
        {
            // Nothing is stored for Deadline itself. The getter converts ExpirationDate on each
            // read, and the setter writes the converted value back into ExpirationDate.
            get => DocumentCrossplatformDeadlineHelpers.FromExpirationDate(ExpirationDate);
            set => ExpirationDate = DocumentCrossplatformDeadlineHelpers.ToExpirationDate(value);
        }

        [Ignore]
        public List<Guid> DocumentImages
        {
            get
            {
                if (string.IsNullOrEmpty(DocumentImagesValue))
                    DocumentImagesValue = JsonSerializer.SerializeToString(new List<Guid>());

                // A new list is returned on every read. Adding or removing Guids has no effect
                // until the list is assigned back through the setter.
                return JsonSerializer.Deserialize<List<Guid>>(DocumentImagesValue);
            }
            set => DocumentImagesValue = JsonSerializer.SerializeToString(value);
        }

        public string DocumentImagesValue { get; set; }

        public string WriteOffTypeTitle { get; set; }
        public NdsOperationType? NdsOperationType { get; set; }
        public string SellerInvoiceNumber { get; set; }
        public Guid? CustomTemplateId { get; set; }

        [Ignore]
        public MobileCustomPlaceholder[] CustomPlaceholders
        {
            get
            {
                if (string.IsNullOrEmpty(CustomPlaceholdersValue))
                    CustomPlaceholdersValue = JsonSerializer.SerializeToString(new MobileCustomPlaceholder[0]);
                return JsonSerializer.Deserialize<MobileCustomPlaceholder[]>(CustomPlaceholdersValue);
            }
            set => CustomPlaceholdersValue = JsonSerializer.SerializeToString(value);
        }

        public string CustomPlaceholdersValue { get; set; }
        public DateTime? ReasonDate { get; set; }

        public void Define(IndexBuilder<Document> builder)
        {
            // Both indexes share the trailing Type, ContractorId and Status columns. One leads
            // with OrganizationId and the other with Id.
            builder.Index(x => x.OrganizationId, x => x.Type, x => x.ContractorId, x => x.Status);
            builder.Index(x => x.Id, x => x.Type, x => x.ContractorId, x => x.Status);
        }

        public override string ToString()
        {
            // Only the number is printed; type, date and contractor are left out.
            return $"Number: {Number}";
        }
    }
}
