namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api
{
    /// <summary>
    /// Reference lists for payments. These are public fields rather than properties, so serializers
    /// that only look at properties will skip them.
    /// </summary>
    public class MobilePaymentReferences
    {
        public MobileOperationType[] OperationTypeReference;
        public MobileKdrDocumentType[] KdrDocumentTypeReference;
    }

    /// <summary>
    /// One operation type. Key identifies it, and the flags restrict where it applies, such as
    /// patent, legal form, tax subject or bank account type.
    /// </summary>
    public class MobileOperationType
    {
        public bool SupportPatent { get; set; }
        public string Key { get; set; }
        public DomainEntities.Payments.MobileFormOfMoney FormOfMoney { get; set; }
        public string Caption { get; set; }

        /// <summary>
        /// Вид операции (доходы|расходы)
        /// </summary>
        public bool IsIncome { get; set; }

        public DomainEntities.Payments.MobileContractorType ContractorType { get; set; }
        public bool DontUseInTax { get; set; }
        public bool HideTaxSum { get; set; }
        /// <summary>
        /// ExactLegalForm is null when the operation type is not tied to a single legal form.
        /// </summary>
        public DomainEntities.MobileLegalFormType? ExactLegalForm { get; set; }
        public MobileTaxSubject? TaxSubject { get; set; }
        /// <summary>
        /// ForBankAccountTypes lists the account types this operation may be used with; readers
        /// must handle a null array.
        /// </summary>
        public DomainEntities.BankAccounts.MobileBankAccountType[] ForBankAccountTypes { get; set; }

        /// <summary>
        /// группа операции
        /// </summary>
        public CrossplatformEnums.MobileOperationsGroup GroupOfOperationType { get; set; }

        /// <summary>
        /// Возможность планирования операции
        /// </summary>
        public bool CanBePlanned { get; set; }

        /// <summary>
        /// Показывать контрагентов без закрывающих документов
        /// </summary>
        public bool ShowContractorWithoutClosingDocuments { get; set; }
    }

    /// <summary>
    /// A document kind that can be attached to a payment; Key is what gets sent back when the
    /// payment is created.
    /// </summary>
    public class MobileKdrDocumentType
    {
        /// <summary>
        /// Юридическая форма, для которой считаем применимым данный вид документа.
        /// </summary>
        public DomainEntities.MobileLegalFormType? LegalForm { get; set; }

        /// <summary>
        /// Краткое имя (используется при показе пользователю в поле «Документ»).
        /// </summary>
        public string ShortCaption { get; set; }

        /// <summary>
        /// Наименование (используется при печати).
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Уникальный ключ документа, для отправки при создании обычного платежа.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// IsIncome is null when the document type applies to both income and expense.
        /// </summary>
        public bool? IsIncome { get; set; }

        public DomainEntities.Payments.MobileFormOfMoney FormOfMoney { get; set; }
    }
}
