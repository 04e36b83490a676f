/*
 * Extension helpers that choose Russian UI labels for a document's contractor and comment fields
 * by MobileDocumentType, plus a fixed list of the closing, correcting and universal transfer
 * document types.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class DocumentTypeHelpers
    {
        /// <summary>
        /// Holds three incoming/outgoing pairs: correcting acts, closing acts and universal
        /// transfer documents.
        /// </summary>
        public static readonly MobileDocumentType[] ClosingDocumentTypes = new[]
        {
            MobileDocumentType.CorrectingIncomingAct,
            MobileDocumentType.CorrectingOutcomingAct,
            MobileDocumentType.ClosingIncomingAct,
            MobileDocumentType.ClosingOutcomingAct,
            MobileDocumentType.IncomingUniversalTransferDocument,
            MobileDocumentType.OutgoingUniversalTransferDocument,
        };

        public static string GetContractorTitle(this MobileDocumentType type)
        {
            // Receipt invoices and receipt orders share the supplier label, and every value not
            // listed falls to the client label.
            switch (type)
            {
                case MobileDocumentType.InvoiceRecivedForPayment:
                    return "Плательщик";
                case MobileDocumentType.PriceListForBuyers:
                    return "Покупатель";
                case MobileDocumentType.IncomingDispatchNote:
                    return "Контрагент";
                case MobileDocumentType.InvoiceRecivedForReceipt:
                case MobileDocumentType.ReceiptOrders:
                    return "Поставщик";
                default:
                    return "Клиент";
            }
        }

        public static string GetCommentTitle(this MobileDocumentType type)
        {
            // Only payment invoices and salary payments label the comment as a basis; every other
            // type gets the plain comment label.
            if (type == MobileDocumentType.InvoiceRecivedForPayment ||
                type == MobileDocumentType.SalaryPayment)
            {
                return "Основание";
            }
            return "Комментарий";
        }
    }
}
