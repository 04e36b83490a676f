/*
 * Ordered API version numbers, with each capability taking the next integer from 0 up to 36.
 * TheEndOfTime, aliased as Current, sits at 9999, above all of them. Enum values compare as their
 * integers, so ordering checks need any new version numbered above 36 and below 9999.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile
{
    public enum MobileApiVersion
    {
        /// <summary>
        /// Минимальная версия мобильного API для запросов к API с локальной БД для тестов 
        /// </summary>
        MinVersionForTests = 0,
        /// <summary>
        /// The numbering from Start on is contiguous. Skipping or reusing a number would give two
        /// versions the same value or leave a gap.
        /// </summary>
        Start = 1,
        MoneyList = 2,
        SMSAuthentication = 3,
        UsnWithPatent = 4,
        BankPaymentDeleting = 5,
        //Добавили поддержку нескольких пользователей для одной компании
        Multiuser = 6,
        ElectronicForeignServicesNdsOperationType = 7,
        CustomTemplateCopyAndTags = 8,
        NewPushCertificate2017 = 9,
        NewAndroid = 10,
        Acquiring = 11,
        Todo2017 = 12,
        PushAuthentication = 13,
        AutoEditingBlockingAndPickScansToDocuments = 14,
        SelfInsuranceContributions = 15,
        CreateFromFocusUpdate = 16,
        NewAgeOfAuthentication = 17,
        MobileRecognition = 18,
        Nds20 = 19,
        BillDeadline = 20,
        Managers = 21,
        OnlyJson = 22,
        DocumentEditFix = 23,
        ContractorReconciliationAct = 24,
        SelfIncurnaceWithCovidHelp = 25,
        SimplifiedDocument = 26,
        SimplifiedDocumentReasonDate = 27,
        ContractorNewFields = 28,
        PatentInSelfInsuaranceContrib = 29,
        BudgetPlannedPayments = 30,
        ReportingOnlineOnly = 31,
        InAppPurchases = 32,
        IncomingSimplifiedDocument = 33,
        UpdateSignatureBugfix = 34,
        UsnExcess = 35,
        DiadocStatuses = 36,
        /// <summary>
        /// The 9999 ceiling keeps this member above every real version number.
        /// </summary>
        TheEndOfTime = 9999,

        /// <summary>
        /// Current resolves to 9999, not to the latest feature, DiadocStatuses (36).
        /// </summary>
        Current = TheEndOfTime,
    }
}
