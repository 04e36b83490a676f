using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
    /// <summary>
    /// Sends the payments back after signing, together with the return URL and the account.
    /// </summary>
    public class MobileHandlePaymentsSignatureRequest
    {
        /// <summary>
        /// Массив платежей для отправки.
        /// </summary>
        public MobileBankPayResultProcessedPayment[] Payments { get; set; }

        /// <summary>
        /// Урл, на который отправится возврат.
        /// </summary>
        public string ResultUrl { get; set; }

        /// <summary>
        /// Id расчетного счета.
        /// </summary>
        public Guid BankAccountId { get; set; }
    }
}
