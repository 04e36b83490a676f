/*
 * Document kinds. The first nineteen members, with implicit values 0 to 18, carry EnumMemberDesc
 * captions in several Russian grammatical cases for building phrases. The members from User (19)
 * onward carry none. The trailing names are aliases of those values and are indistinguishable from
 * them at runtime. All values are implicit, so their numbers depend on declaration order.
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformTools.EnumDescription;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    // ReSharper disable InconsistentNaming
    public enum MobileDocumentType
    {
        /// <summary>
        /// Each caption gives the nominative text plus genitive, prepositional, instrumental and
        /// plural-genitive forms. TextGenetiveMultiple is spelled as the attribute's own property
        /// is spelled.
        /// </summary>
        [EnumMemberDesc("Счёт",
            TextGenitive = "Счёта",
            TextPrepositional = "Счёте",
            TextInstrumental = "счётом",
            TextGenetiveMultiple = "счета")]
        Bill,

        [EnumMemberDesc("Акт",
            TextGenitive = "Акта",
            TextPrepositional = "Акте",
            TextInstrumental = "актом",
            TextGenetiveMultiple = "акты")]
        Act,

        [EnumMemberDesc("Накладная",
            TextGenitive = "Накладной",
            TextPrepositional = "Накладной",
            TextInstrumental = "накладной",
            TextGenetiveMultiple = "накладные")]
        DeliveryNote,

        [EnumMemberDesc("Счёт-фактура",
            TextGenitive = "Счёта-фактуры",
            TextPrepositional = "Счёте-фактуре",
            TextInstrumental = "счётом-фактурой",
            TextGenetiveMultiple = "счета-фактуру")]
        Invoice,

        [EnumMemberDesc("Договор",
            TextGenitive = "Договора",
            TextPrepositional = "Договоре",
            TextInstrumental = "договором",
            TextGenetiveMultiple = "договоры")]
        Contract,

        [EnumMemberDesc("Заказ",
            TextGenitive = "Заказа",
            TextPrepositional = "Заказе",
            TextInstrumental = "заказом",
            TextGenetiveMultiple = "заказы")]
        Deal,

        /// <summary>
        /// The case forms repeat those of Act, so only the nominative caption tells this member
        /// apart from Act.
        /// </summary>
        [EnumMemberDesc("Акт сверки",
            TextGenitive = "Акта",
            TextPrepositional = "Акте",
            TextInstrumental = "актом",
            TextGenetiveMultiple = "акты")]
        ReconciliationAct,

        /// <summary>
        /// Same case forms as Act. Only the nominative text differs.
        /// </summary>
        [EnumMemberDesc("Входящий акт",
            TextGenitive = "Акта",
            TextPrepositional = "Акте",
            TextInstrumental = "актом",
            TextGenetiveMultiple = "акты")]
        IncomingAct,

        /// <summary>
        /// Same case forms as DeliveryNote. Only the nominative text differs.
        /// </summary>
        [EnumMemberDesc("Входящая накладная",
            TextGenitive = "Накладной",
            TextPrepositional = "Накладной",
            TextInstrumental = "накладной",
            TextGenetiveMultiple = "накладные")]
        IncomingDeliveryNote,

        /// <summary>
        /// From this member on, several captions use the generic word for document as the genitive
        /// instead of the document's own name.
        /// </summary>
        [EnumMemberDesc("Акт приемки товара",
            TextGenitive = "Документа",
            TextPrepositional = "Акте приёмки товара",
            TextInstrumental = "актом",
            TextGenetiveMultiple = "акты приёмки товара")]
        AcceptanceAct,

        [EnumMemberDesc("Акт списания товара",
            TextGenitive = "Документа",
            TextPrepositional = "Акте списания товара",
            TextInstrumental = "актом",
            TextGenetiveMultiple = "акты списания товара")]
        WriteOffAct,

        [EnumMemberDesc("Авансовый отчет",
            TextGenitive = "Документа",
            TextPrepositional = "Авансовом отчёте",
            TextInstrumental = "отчётом",
            TextGenetiveMultiple = "авансовые отчёты")]
        ImprestReport,

        [EnumMemberDesc("Отчет о рознице",
            TextGenitive = "Документа",
            TextPrepositional = "Отчёте о рознице",
            TextInstrumental = "отчётом",
            TextGenetiveMultiple = "отчёты о рознице")]
        RetailReport,

        /// <summary>
        /// Inventory (13) and AccountingInventory (15) share the nominative caption, so that text
        /// alone doesn't identify the member.
        /// </summary>
        [EnumMemberDesc("Инвентаризация",
            TextGenitive = "Документа",
            TextPrepositional = "Инвентаризации",
            TextInstrumental = "инвентаризацией",
            TextGenetiveMultiple = "инвентаризации")]
        Inventory,

        [EnumMemberDesc("Другой документ",
            TextGenitive = "Документа",
            TextPrepositional = "Другом документе",
            TextInstrumental = "документом",
            TextGenetiveMultiple = "другие документы")]
        OtherDocuments,

        /// <summary>
        /// Here the prepositional form equals the nominative, unlike Inventory's form above.
        /// </summary>
        [EnumMemberDesc("Инвентаризация",
            TextGenitive = "Документа",
            TextPrepositional = "Инвентаризация",
            TextInstrumental = "инвентаризацией",
            TextGenetiveMultiple = "инвентаризации")]
        AccountingInventory,

        [EnumMemberDesc("Входящий счёт",
            TextGenitive = "Счёта",
            TextPrepositional = "Счёте",
            TextInstrumental = "счётом",
            TextGenetiveMultiple = "счета")]
        IncomingBill,

        /// <summary>
        /// The two УПД members set no TextInstrumental, unlike every captioned member before them.
        /// </summary>
        [EnumMemberDesc("УПД",
            TextGenitive = "УПД",
            TextPrepositional = "УПД",
            TextGenetiveMultiple = "УПД")]
        SimplifiedDocument,

        [EnumMemberDesc("Входящий УПД",
            TextGenitive = "УПД",
            TextPrepositional = "УПД",
            TextGenetiveMultiple = "УПД")]
        IncomingSimplifiedDocument,

        /// <summary>
        /// From User (19) onward the values continue implicitly with no captions. Inserting or
        /// moving a member anywhere above renumbers every later one. For example, UniversalInvoice
        /// is 75 only because of its position. Корректировочный_Счет_Фактура (41) is a Cyrillic
        /// identifier, which C# accepts.
        /// </summary>
        User,
        OrganizationsPayment,
        InvoiceDocument,
        Supplemental,
        Outcoming,
        OutcomingWithoutTemplates,
        Closing,
        CustomerPayment,
        BillFromOrganization,
        Receipt,
        DocumentsPackage,
        /// <summary>
        /// Undefined is 30, and Unknown is its alias. The default value is Bill (0), not Undefined.
        /// </summary>
        Undefined,
        GoodsRequest,
        GoodsInvoice,
        DivergencesProtocol,
        RetailRevaluation,
        TaxInvoice,
        ProvideServicesAccepted,
        UniversalTransferDocumentSeller,
        UniversalTransferDocumentSeller15,
        UniversalCorrectionDocumentSeller,
        Invoice15,
        Корректировочный_Счет_Фактура,
        DiadocBulletin,
        EdoBulletin,
        Payment,
        PaymentFromCustomer,
        PaymentToSupplier,
        DiadocBill,
        CustomOutcomingDocument,
        ActCommonNds,
        ActCommonNotNds,
        ContractOsn,
        /// <summary>
        /// WayBillDefault (52) is a separate member from the aliases WayBill and Waybill, which
        /// both equal DeliveryNote (2).
        /// </summary>
        WayBillDefault,
        ReceiptWaybillDefault,
        SalesReceiptDefault,
        OutgoingPaymentDefault,
        Deadline,
        AccountDocument,
        CashExpenseOrder,
        Presentation,
        PriceRevaluation,
        OperationInventory,
        CorrectingIncomingAct,
        CorrectingOutcomingAct,
        ClosingIncomingAct,
        ClosingOutcomingAct,
        PriceListForBuyers,
        IncomingDispatchNote,
        InvoiceRecivedForReceipt,
        ReceiptOrders,
        SalaryPayment,
        PaymentOrder,
        PaymentQueue,
        FinancialDocument,
        SupplierInvoice,
        UniversalInvoice,

        /// <summary>
        /// InvoiceForPayment maps to SimplifiedDocument (17), not to Bill or Invoice.
        /// </summary>
        InvoiceForPayment = SimplifiedDocument,
        /// <summary>
        /// WayBill and Waybill are distinct identifiers because C# is case-sensitive, but both
        /// equal DeliveryNote (2).
        /// </summary>
        WayBill = DeliveryNote,
        Waybill = DeliveryNote,
        Reconciliation = ReconciliationAct,
        Acceptance = AcceptanceAct,
        InStockAct = AcceptanceAct,
        ExpenseReport = ImprestReport,
        Other = OtherDocuments,
        InvoiceRecivedForPayment = IncomingBill,
        /// <summary>
        /// BankStatement, InvoiceRecivedForPayment and ConvertReadyTechOrderToBill all equal
        /// IncomingBill (16).
        /// </summary>
        BankStatement = IncomingBill,
        Upd = SimplifiedDocument,
        UniversalTransferDocument = SimplifiedDocument,
        OutgoingUniversalTransferDocument = SimplifiedDocument,
        IncomingUniversalTransferDocument = IncomingSimplifiedDocument,
        ConsignmentAct = IncomingAct,
        ConsignmentInvoice = IncomingDeliveryNote,
        ConvertReadyTechOrderToBill = IncomingBill,
        BuyersTitle = IncomingSimplifiedDocument,
        Unknown = Undefined,
    }
}
