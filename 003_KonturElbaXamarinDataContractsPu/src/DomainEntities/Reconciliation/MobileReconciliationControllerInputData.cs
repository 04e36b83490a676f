using System;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reconciliation
{
    /// <summary>
    /// Входные данные для расчета акта сверки
    /// </summary>
    public class MobileReconciliationControllerInputData
    {
        /// <summary>
        /// Идентификатор Контрагента в нашей организации
        /// </summary>
        public Guid ContractorId { get; set; }

        /// <summary>
        /// Period over which the act rows are calculated.
        /// </summary>
        public MobilePeriod Period { get; set; }
    }
}
