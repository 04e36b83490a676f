/*
 * Single printable line of a reconciliation act with type, number, date, description, document
 * type code and optional income and outcome. It repeats MobileReconciliationActEditableItem's
 * fields except SourceId and Included.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reconciliation
{
    /// <summary>
    /// Модель для вывода данных в PDF
    /// </summary>
    public class MobileReconciliationActItem
    {
        public MobileReconciliationActItemType Type { get; set; }

        public string Number { get; set; }

        /// <summary>
        /// Income and Outcome are nullable, so a line can leave either column empty.
        /// </summary>
        public decimal? Income { get; set; }

        public decimal? Outcome { get; set; }

        public DateTime Date { get; set; }

        public string Description { get; set; }

        public string DocumentTypeCode { get; set; }
    }
}
