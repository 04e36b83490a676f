/*
 * Selects payments, a range of numbers from first to last, a bank account and a file type for
 * downloading a bank payment file.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment
{
    public class MobileDownloadBankPayRequest
    {
        public Guid[] PaymentsIds { get; set; }
        public int FirstNumber { get; set; }
        public int LastNumber { get; set; }
        public Guid BankAccountId { get; set; }
        public MobileDownloadBankPayRequestFileType Type { get; set; }
    }
}
