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
        /// Added later with value 13, so declaration order differs from numeric order.
        /// </summary>
        [EnumMemberDesc("Истёк срок оплаты")]
        DeadlineExpired = 13,

        [EnumMemberDesc("Не подписан")]
        Unsigned = 3,
        [EnumMemberDesc("Подписан")]
        Signed = 4,

        [EnumMemberDesc("Ждет отгрузки")]
        DeliveryNoteWaitingForDispatch = 5,
        [EnumMemberDesc("Подписана")]
        DeliveryNoteSigned = 6,
        /// <summary>
        /// Values 7 and 8 are unused.
        /// </summary>
        [EnumMemberDesc("Отменён")]
        Rejected = 9,
        [EnumMemberDesc("Требует внимания")]
        AttentionRequired = 10,
        [EnumMemberDesc("Не требует внимания")]
        NoAttentionRequired = 11,
        [EnumMemberDesc("Не подписана")]
        DeliveryNoteUnsigned = 12,
    }
}
