namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reconciliation
{
    /// <summary>
    /// Строки акта сверки, рассчитанные по данным организации
    /// </summary>
    /// <remarks>
    /// Из строк может быть сформирован акт сверки, отправляемый контрагенту.
    /// Этот акт -- документ для печати, содержит в себе только то,
    /// что было сформировано
    /// </remarks>
    public class MobileReconciliationCalculatedData
    {
        /// <summary>
        /// Строки акта сверки
        /// </summary>
        public MobileReconciliationActEditableItem[] Items { get; set; }

        /// <summary>
        /// Opening balance as reported by the contractor, separate from the computed Sum.
        /// </summary>
        public decimal InitialSumByContractor { get; set; }

        /// <summary>
        /// Opening sums broken down by documents and payments.
        /// </summary>
        public MobileReconciliationActInitialSum Sum { get; set; }
    }
}
