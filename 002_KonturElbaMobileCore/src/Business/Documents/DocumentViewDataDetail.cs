/*
 * Display settings for a document's detail screen, built around a list-row DocumentViewData held
 * in Data. It adds party names (contractor, consignee, principal, sender), each paired with a Show
 * flag, plus edit, share and status-change permissions. It also holds invoice, deadline and Diadoc
 * status texts with their hints. All members are plain auto-properties, so the flags and texts are
 * independent and must be set together by the caller.
 */
namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentViewDataDetail
    {
        public bool ShowSellerInvoiceNumber { get; set; }
        public bool ContractorNameClickable { get; set; }
        public bool CanShare { get; set; }
        /// <summary>
        /// Data's own ContractorName is a separate property from ContractorName here, so code
        /// reading one does not see values written to the other.
        /// </summary>
        public DocumentViewData Data { get; set; }
        public bool ContractorNameShow { get; set; }
        public bool ConsigneeNameShow { get; set; }
        public string PrincipalName { get; set; }
        public bool PrincipalNameShow { get; set; }
        public string FromContractorName { get; set; }
        public bool FromContractorNameShow { get; set; }
        public string ConsigneeName { get; set; }
        public bool ShowNdsOperationTypeTitle { get; set; }
        public string ContractorName { get; set; }
        public bool ShowInvoiceDocument { get; set; }
        public string InvoiceDocumentText { get; set; }
        public string SellerInvoiceNumber { get; set; }
        public string SellerInvoiceNumberHint { get; set; }
        public bool CanEdit { get; set; }
        public bool FromContractorClickable { get; set; }
        public string DeadlineDaysText { get; set; }
        public bool ShowDeadline { get; set; }

        public bool CanChangeStatus { get; set; }

        public string DiadocStatus { get; set; }
        public string DiadocStatusHint { get; set; }
        public bool ShowDiadocStatus { get; set; }
    }
}
