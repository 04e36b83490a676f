using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reconciliation
{
    /// <summary>
    /// Модель для вывода данных в PDF
    /// </summary>
    public class MobileReconciliationActEditableItem
    {
        /// <summary>
        /// Идентификатор документа или платежа
        /// </summary>
        public Guid SourceId { get; set; }

        /// <summary>
        /// <c>true</c>, если строка включена в акт,
        /// иначе <c>false</c>
        /// </summary>
        /// <remarks>
        /// Строки акта исключают друг друга.
        /// Включение документа исключит включение платежа,
        /// удовлетворяющего или предоставляющего отсрочку этому документу
        /// </remarks>
        public bool Included { get; set; }

        /// <summary>
        /// Whether the row comes from a document or from a payment.
        /// </summary>
        public MobileReconciliationActItemType Type { get; set; }

        public string Number { get; set; }

        /// <summary>
        /// Usually only one of Income and Outcome is filled for a row.
        /// </summary>
        public decimal? Income { get; set; }

        public decimal? Outcome { get; set; }

        public DateTime Date { get; set; }

        public string Description { get; set; }

        public string DocumentTypeCode { get; set; }
    }
}
