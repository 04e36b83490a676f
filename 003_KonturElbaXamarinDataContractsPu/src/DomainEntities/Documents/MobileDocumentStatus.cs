/*
 * Document and payment statuses with explicit values. Values 0 to 21 carry Russian EnumMemberDesc
 * captions, values 22 to 37 carry none, and 7 and 8 are unused. The final names are aliases, for
 * example Expired equals DeadlineExpired and Aborted equals Rejected (9).
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformTools.EnumDescription;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    // Использовать этот, только если нужно отличать документы от платежек
    public enum MobileDocumentStatus
    {
        [EnumMemberDesc("Ждёт оплаты")]
        WaitingForPayment = 0,
        [EnumMemberDesc("Частично оплачен")]
        PartiallyPaid = 1,
        [EnumMemberDesc("Оплачен")]
        Paid = 2,
        /// <summary>
        /// Declared fourth but numbered 13. Ordering by value places it between
        /// DeliveryNoteUnsigned (12) and Draft (14).
        /// </summary>
        [EnumMemberDesc("Истёк срок оплаты")]
        DeadlineExpired = 13,

        [EnumMemberDesc("Не подписан")]
        Unsigned = 3,
        [EnumMemberDesc("Подписан")]
        Signed = 4,

        [EnumMemberDesc("Ждет отгрузки")]
        DeliveryNoteWaitingForDispatch = 5,
        /// <summary>
        /// DeliveryNoteSigned (6) and Signed (4) are separate values even though their captions
        /// differ only in grammatical gender.
        /// </summary>
        [EnumMemberDesc("Подписана")]
        DeliveryNoteSigned = 6,
        [EnumMemberDesc("Отменён")]
        Rejected = 9,
        [EnumMemberDesc("Требует внимания")]
        AttentionRequired = 10,
        [EnumMemberDesc("Не требует внимания")]
        NoAttentionRequired = 11,
        [EnumMemberDesc("Не подписана")]
        DeliveryNoteUnsigned = 12,

        [EnumMemberDesc("Черновик")]
        Draft = 14,
        [EnumMemberDesc("Готов")]
        Ready = 15,
        [EnumMemberDesc("Отправлен")]
        Sent = 16,
        [EnumMemberDesc("В работе")]
        InProgress = 17,
        [EnumMemberDesc("Завершён")]
        Completed = 18,
        [EnumMemberDesc("Отгружена")]
        Shipped = 19,
        [EnumMemberDesc("Возвращена покупателем")]
        ReturnedByCustomer = 20,
        [EnumMemberDesc("Нет оплаты и отгрузки")]
        NoPaymentNoShipping = 21,
        /// <summary>
        /// From here on the values run 22 to 37 with no caption attribute. Anything that reads
        /// captions gets no EnumMemberDesc text for these members.
        /// </summary>
        New = 22,
        AtRouting = 23,
        Error = 24,
        WaitingForVerification = 25,
        Resending = 26,
        WillSendViaAlternateChannel = 27,
        ResentWithUnconfirmed = 28,
        Local = 29,
        SentBeforeAgreement = 30,
        Delivered = 31,
        ResentWithRejected = 32,
        SuccessfullySent = 33,
        SentAfterRejection = 34,
        BadFormat = 35,
        WaitingToRecallDocumentSending = 36,
        FailedToReceiveDocumentRecallingConfirmation = 37,

        /// <summary>
        /// Each alias equals its target. For example, NotShipped is 5 and Awaiting is 0, so code
        /// can't tell them apart from DeliveryNoteWaitingForDispatch and WaitingForPayment.
        /// </summary>
        NotSigned = Unsigned,
        SignedBySeller = Signed,
        Expired = DeadlineExpired,
        NotShipped = DeliveryNoteWaitingForDispatch,
        Awaiting = WaitingForPayment,
        Aborted = Rejected,
    }
}
