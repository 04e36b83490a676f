namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reconciliation
{
    /// <summary>
    /// Данные по начальным суммам акта сверки
    /// </summary>
    public class MobileReconciliationActInitialSum
    {
        /// <summary>
        /// входящие документы
        /// </summary>
        public decimal DocumentsIncome { get; set; }

        /// <summary>
        /// исходящие документы
        /// </summary>
        public decimal DocumentsOutcome { get; set; }

        /// <summary>
        /// входящие платежи
        /// </summary>
        public decimal PaymentsIncome { get; set; }

        /// <summary>
        /// исходящие платежи
        /// </summary>
        public decimal PaymentsOutcome { get; set; }

        /// <summary>
        /// Общая сумма
        /// </summary>
        public decimal TotalSum
        {
            // Signed balance: incoming documents and payments minus outgoing ones. For example,
            // 100 + 30 − (40 + 10) = 80.
            get { return DocumentsIncome + PaymentsIncome - (DocumentsOutcome + PaymentsOutcome); }
        }
    }
}
