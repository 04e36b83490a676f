/*
 * Lists the document types the documents filter offers. Each member carries Russian display texts
 * through EnumMemberDesc: a name, a plural genitive form and an accusative form for use inside
 * sentences. Outside the two group members, the values repeat MobileDocumentType, so a filter
 * value and a document type can be compared by number.
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformTools.EnumDescription;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    /// <summary>
    /// Document type chosen in the documents list filter. A member that names a document type has
    /// that type's value, so a document type can be cast to it; All and Warehouse name groups of
    /// types. Kept in saved filters as a number.
    /// </summary>
    public enum FilterDocumentType
    {
        [EnumMemberDesc("Все складские документы", TextGenetiveMultiple = "все складские документы", TextAccusative = "все складские документы")]
        All = -1,

        [EnumMemberDesc("Складской документ", TextGenetiveMultiple = "складские документы", TextAccusative = "складской документ")]
        Warehouse = -2,

        /// <summary>
        /// Only the types listed here have a named value after a cast; a document type missing
        /// here, such as Deal, casts to an unnamed value of this enum.
        /// </summary>
        [EnumMemberDesc("Счёт", TextGenetiveMultiple = "счета", TextAccusative = "счёт")]
        Bill = (int)MobileDocumentType.Bill,

        [EnumMemberDesc("Акт", TextGenetiveMultiple = "акты", TextAccusative = "акт")]
        Act = (int)MobileDocumentType.Act,

        [EnumMemberDesc("Накладная", TextGenetiveMultiple = "накладные", TextAccusative = "накладную")]
        DeliveryNote = (int)MobileDocumentType.DeliveryNote,

        [EnumMemberDesc("Счёт-фактура", TextGenetiveMultiple = "счета-фактуры", TextAccusative = "счёт-фактуру")]
        Invoice = (int)MobileDocumentType.Invoice,

        [EnumMemberDesc("Договор", TextGenetiveMultiple = "договоры", TextAccusative = "договор")]
        Contract = (int)MobileDocumentType.Contract,

        /// <summary>
        /// An incoming act has the same plural text as an outgoing one, so the plural alone does
        /// not tell them apart; incoming bills and incoming delivery notes are the same.
        /// </summary>
        [EnumMemberDesc("Входящий акт", TextGenetiveMultiple = "акты", TextAccusative = "входящий акт")]
        IncomingAct = (int)MobileDocumentType.IncomingAct,

        [EnumMemberDesc("Входящая накладная", TextGenetiveMultiple = "накладные", TextAccusative = "входящую накладную")]
        IncomingDeliveryNote = (int)MobileDocumentType.IncomingDeliveryNote,

        [EnumMemberDesc("Другой документ", TextGenetiveMultiple = "другие документы", TextAccusative = "другой документ")]
        OtherDocuments = (int)MobileDocumentType.OtherDocuments,

        [EnumMemberDesc("Входящий счёт", TextGenetiveMultiple = "счета", TextAccusative = "входящий счёт")]
        IncomingBill = (int)MobileDocumentType.IncomingBill,

        /// <summary>
        /// The abbreviation is used unchanged in every form.
        /// </summary>
        [EnumMemberDesc("УПД", TextGenetiveMultiple = "УПД", TextAccusative = "УПД")]
        SimplifiedDocument = (int)MobileDocumentType.SimplifiedDocument,

        [EnumMemberDesc("Входящий УПД", TextGenetiveMultiple = "УПД", TextAccusative = "входящий УПД")]
        IncomingSimplifiedDocument = (int)MobileDocumentType.IncomingSimplifiedDocument,

        [EnumMemberDesc("Заказ товара", TextGenetiveMultiple = "заказы товара", TextAccusative = "заказ товара")]
        GoodsRequest = (int)MobileDocumentType.GoodsRequest,

        [EnumMemberDesc("Товарная накладная", TextGenetiveMultiple = "товарные накладные", TextAccusative = "товарную накладную")]
        GoodsInvoice = (int)MobileDocumentType.GoodsInvoice,

        [EnumMemberDesc("Протокол расхождений", TextGenetiveMultiple = "протоколы расхождений", TextAccusative = "протокол расхождений")]
        DivergencesProtocol = (int)MobileDocumentType.DivergencesProtocol
    }
}
