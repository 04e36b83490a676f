using System;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reconciliation
{
    /// <summary>
    /// Входные данные для сохранения акта сверки
    /// </summary>
    public class MobileReconciliationSaveData
    {
        /// <summary>
        /// Идентификатор Контрагента в нашей организации
        /// </summary>
        public Guid ContractorId { get; set; }

        /// <summary>
        /// Items hold only the rows that were chosen for the act, so anything not listed is left
        /// out of the saved act.
        /// </summary>
        public MobilePeriod Period { get; set; }

        public MobileReconciliationActItem[] Items { get; set; }

        /// <summary>
        /// InitialSum and InitialSumByDocuments are sent as given; this class does not derive one
        /// from the other.
        /// </summary>
        public decimal InitialSum { get; set; }

        public decimal InitialSumByDocuments { get; set; }
    }
}
