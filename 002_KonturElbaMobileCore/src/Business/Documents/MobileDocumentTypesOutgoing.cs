/*
 * A fixed list of the fifteen document types counted as outgoing. OtherDocuments is among them, so
 * it counts as outgoing. Because every type missing here counts as incoming, GoodsRequest,
 * GoodsInvoice and DivergencesProtocol end up incoming.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    /// <summary>
    /// The list is static and shared, so adding or removing a type changes the outgoing and
    /// incoming split everywhere the list is read.
    /// </summary>
    public static class MobileDocumentTypesOutgoing
    {
        /// <summary>
        /// Document types the organization issues itself, warehouse-only ones included; every
        /// other type is incoming.
        /// </summary>
        public static readonly MobileDocumentType[] Types =
        {
            MobileDocumentType.Bill,
            MobileDocumentType.Act,
            MobileDocumentType.DeliveryNote,
            MobileDocumentType.Invoice,
            MobileDocumentType.Contract,
            MobileDocumentType.Deal,
            MobileDocumentType.ReconciliationAct,
            MobileDocumentType.AcceptanceAct,
            MobileDocumentType.WriteOffAct,
            MobileDocumentType.ImprestReport,
            MobileDocumentType.RetailReport,
            MobileDocumentType.Inventory,
            MobileDocumentType.OtherDocuments,
            MobileDocumentType.AccountingInventory,
            MobileDocumentType.SimplifiedDocument
        };
    }
}
