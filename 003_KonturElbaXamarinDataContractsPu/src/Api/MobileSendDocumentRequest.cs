using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api
{
    /// <summary>
    /// Request to e-mail documents. DocumentIds holds the documents to send, and the stamp, sign
    /// and QR flags control how the PDF is built.
    /// </summary>
    public class MobileSendDocumentRequest
    {
        public Guid[] DocumentIds { get; set; }

        public string RecipientEmail { get; set; }

        public string Subject { get; set; }

        public string MessageBody { get; set; }

        public string MessageSignature { get; set; }

        public bool WithStampsAndSigns { get; set; }

        /// <summary>
        /// Для отправки счетов, сформированных онлайн. Тогда в ПДФ добавится QR код.
        /// </summary>
        public bool WithQrCode { get; set; }
    }
}
