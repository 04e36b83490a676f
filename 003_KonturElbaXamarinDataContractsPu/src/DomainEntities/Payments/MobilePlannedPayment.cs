/*
 * Organization-owned planned payment holding sum, tax sum, purpose, KBK and operation code, with
 * optional contractor, bank accounts, date, priority and number, plus status and type. A budget
 * payment can carry a MobileBudgetPlannedPaymentInfoView, which is declared in the same file. That
 * view is a flat set of display captions and payment-basis fields with no logic.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments
{
    public class MobilePlannedPayment : MobileOrganizationEntity
    {
        public Guid? ContractorId { get; set; }

        public Guid? ContractorBankAccountId { get; set; }

        public decimal Sum { get; set; }

        public decimal TaxSum { get; set; }

        public string Purpose { get; set; }

        public string Kbk { get; set; }

        public string OperationTypeCode { get; set; }

        /// <summary>
        /// Nullable, so a payment may have no priority.
        /// </summary>
        public int? Priority { get; set; }

        public DateTime? Date { get; set; }

        public MobilePlannedPaymentStatus Status { get; set; }

        /// <summary>
        /// Nullable Guid; null when no KDR line is linked.
        /// </summary>
        public Guid? KDRLineId { get; set; }

        public int? PaymentNumber { get; set; }

        public Guid? BankAccountId { get; set; }

        public MobileNdsRate NdsRate { get; set; }

        /// <summary>
        /// Представление дополнительной информации для Бюджетного платежного поручения
        /// </summary>
        public MobileBudgetPlannedPaymentInfoView BudgetPlannedPaymentInfoView { get; set; }
        /// <summary>
        /// Frozen, FrozenSum and FrozenTax below are three independent flags, and no code here
        /// links them to each other or to this type.
        /// </summary>
        public MobilePlannedPaymentType PlannedPaymentType { get; set; }
        public bool Frozen { get; set; }
        public bool FrozenSum { get; set; }
        public bool FrozenTax { get; set; }
    }

    /// <summary>
    /// Представление БюджетныйПлатежКУплатеДляПлатежногоПоручения
    /// </summary>
    public class MobileBudgetPlannedPaymentInfoView
    {
        /// <summary>
        /// Each caption arrives as ready display text rather than as a code or enum.
        /// </summary>
        public string BudgetPlannedPaymentTypeCaption { get; set; }
        public string TaxOrContributionTypeCaption { get; set; }
        public string Oktmo { get; set; }
        public string IfnsCaption { get; set; }
        public string FssCode { get; set; }
        public string BudgetPlannedPaymentContributionTypeCaption { get; set; }
        public string PfrCaption { get; set; }
        public string TaxDestinationCaption { get; set; }
        public string TaxationTypeCaption { get; set; }
        public string PaymentBasisTypeCaption { get; set; }
        /// <summary>
        /// Title strings pair with the values beside them: PaymentBasisNumberTitle with
        /// PaymentBasisNumber, and PaymentBasisDateTitle with PaymentBasisDate.
        /// </summary>
        public string PaymentBasisNumberTitle { get; set; }
        public string PaymentBasisNumber { get; set; }
        public DateTime? PaymentBasisDate { get; set; }
        /// <summary>
        /// Held as a nullable DateTime like PaymentBasisDate, not as a period type.
        /// </summary>
        public DateTime? PaymentBasisPeriod { get; set; }
        public string PaymentBasisDateTitle { get; set; }
    }
}
