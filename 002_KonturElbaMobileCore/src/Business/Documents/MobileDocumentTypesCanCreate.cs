using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    /// <summary>
    /// Document types that can be created in the app, in the order of the creation menus. Bills are
    /// added to the outgoing menu separately.
    /// </summary>
    public static class MobileDocumentTypesCanCreate
    {
        public static readonly MobileDocumentType[] OutcomingTypes =
        {
            MobileDocumentType.Act,
            MobileDocumentType.DeliveryNote,
            MobileDocumentType.SimplifiedDocument,
            MobileDocumentType.Invoice,
            MobileDocumentType.Contract,
            MobileDocumentType.OtherDocuments,
            MobileDocumentType.ReconciliationAct
        };

        /// <summary>
        /// Incoming documents are created from photos or files by recognition.
        /// </summary>
        public static readonly MobileDocumentType[] IncomingTypes =
        {
            MobileDocumentType.IncomingAct,
            MobileDocumentType.IncomingBill,
            MobileDocumentType.IncomingDeliveryNote,
            MobileDocumentType.IncomingSimplifiedDocument
        };
    }
}
