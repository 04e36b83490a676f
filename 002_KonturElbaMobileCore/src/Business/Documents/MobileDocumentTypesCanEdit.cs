/*
 * A fixed list of the eleven document types the editor accepts, both outgoing and incoming.
 * GoodsRequest, GoodsInvoice and DivergencesProtocol, which the filter offers, are not in it.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    /// <summary>
    /// The list is static and shared, so a type added here becomes editable wherever the list is
    /// consulted.
    /// </summary>
    public static class MobileDocumentTypesCanEdit
    {
        /// <summary>
        /// Document types the document editor handles.
        /// </summary>
        public static readonly MobileDocumentType[] Types =
        {
            MobileDocumentType.Bill,
            MobileDocumentType.Act,
            MobileDocumentType.DeliveryNote,
            MobileDocumentType.Invoice,
            MobileDocumentType.Contract,
            MobileDocumentType.OtherDocuments,
            MobileDocumentType.SimplifiedDocument,
            MobileDocumentType.IncomingAct,
            MobileDocumentType.IncomingBill,
            MobileDocumentType.IncomingDeliveryNote,
            MobileDocumentType.IncomingSimplifiedDocument
        };
    }
}
