/*
 * Organization-owned document record that inherits Id, Deleted, Revision, Created, Updated and
 * OrganizationId from its base classes. It refers to related records only by Guid: contractor,
 * consignee, their bank accounts, deal, principal, custom template and images. Most links, dates
 * and the status are nullable, so an incomplete document is still representable. Captions such as
 * NdsOperationTypeTitle arrive as ready text next to the enum values.
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    public class MobileDocument : MobileOrganizationEntity
    {
        public string Number { get; set; }

        /// <summary>
        /// Nullable, so a document without a date is allowed.
        /// </summary>
        public DateTime? Date { get; set; }

        public MobileDocumentType Type { get; set; }

        public MobileDocumentStatus? Status { get; set; }

        /// <summary>
        /// Contractor, consignee and both of their bank accounts are optional Guids; null means no
        /// link.
        /// </summary>
        public Guid? ContractorId { get; set; }

        public Guid? ContractorBankAccountId { get; set; }

        public Guid? ConsigneeId { get; set; }

        public Guid? ConsigneeBankAccountId { get; set; }

        /// <summary>
        /// Image identifiers only; with no initializer this stays null until set.
        /// </summary>
        public Guid[] DocumentImages { get; set; }

        public string Title { get; set; }

        public string Comment { get; set; }

        public Guid? DealId { get; set; }

        public Guid? BankAccountId { get; set; }

        public bool WithNds { get; set; }

        public bool WithDiscount { get; set; }

        public DateTime? PaymentDocumentDate { get; set; }

        public string PaymentDocumentNumber { get; set; }

        /// <summary>
        /// Non-nullable unlike ContractorId, so it holds Guid.Empty when never assigned.
        /// </summary>
        public Guid FromContractor { get; set; }

        /// <summary>
        /// Признак создания документа по счет-фактуре. Если true, 
        /// то документ отображается без накладной и ссылается на счет-фактуру
        /// </summary>
        public bool WithFacture { get; set; }

        /// <summary>
        /// shows NDS operation type by rel28
        /// </summary>
        public bool IsSumWithNdsView { get; set; }

        public Guid? PrincipalId { get; set; }

        public string NdsOperationTypeTitle { get; set; }

        public string WriteOffTypeTitle { get; set; }

        /// <summary>
        /// The type is fully qualified, resolving it to the CrossplatformEnums NdsOperationType.
        /// </summary>
        public Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums.NdsOperationType? NdsOperationType { get; set; }

        public string SellerInvoiceNumber { get; set; }

        public Guid? CustomTemplateId { get; set; }

        /// <summary>
        /// No initializer, so this is null unless set, while
        /// MobileDocumentTemplate.CustomPlaceholders starts as an empty array.
        /// </summary>
        public MobileCustomPlaceholder[] CustomPlaceholders { get; set; }

        public string AcceptanceTypeTitle { get; set; }

        public string Employee { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public bool WasMarkedAsExpired { get; set; }

        public string StateContractIdentifier { get; set; }

        public MobileSimplifiedDocumentStatus? SimplifiedDocumentStatus { get; set; }

        public DateTime? ReasonDate { get; set; }
        /// <summary>
        /// MobileDocumentItem carries a matching per-line Rnpt string.
        /// </summary>
        public bool WithRnpt { get; set; }
    }
}
