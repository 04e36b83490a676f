using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
    /// <summary>
    /// Per-payment bank outcome. TemporarySaved and IsSucceeded are separate stages, so one can be
    /// true while the other is false.
    /// </summary>
    public class MobileBankPayResultProcessedPayment
    {
        /// <summary>
        /// ID запланированного платежа.
        /// </summary>
        public Guid? PlannedPaymentId { get; set; }

        /// <summary>
        /// ID-шник. Сервера
        /// </summary>
        public string RemoteId { get; set; }

        /// <summary>
        /// Платеж успешно временно сохранен в системе банка.
        /// </summary>
        public bool TemporarySaved { get; set; }

        /// <summary>
        /// Платеж успешно переведен на подпись и отправку.
        /// </summary>
        public bool IsSucceeded { get; set; }
    }
}
