/*
 * Deal statuses with implicit values 0 to 6. Each one carries a Russian display caption through
 * EnumMemberDesc. Active (0) is the default value.
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformTools.EnumDescription;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    public enum MobileDealStatus
    {
        [EnumMemberDesc("В работе")]
        Active,
        [EnumMemberDesc("Ждёт оплаты")]
        WaitingForPayment,
        [EnumMemberDesc("Нет счета")]
        NoBill,
        /// <summary>
        /// The verbatim string keeps the backslash as a literal character, not as an escape
        /// sequence.
        /// </summary>
        [EnumMemberDesc(@"Нет акта\накладной")]
        NoClosingDocuments,
        [EnumMemberDesc("Подписание документов")]
        SigningClosingDocuments,
        [EnumMemberDesc("Завершён")]
        Completed,
        [EnumMemberDesc("Отменён")]
        Cancelled,
    }
}
