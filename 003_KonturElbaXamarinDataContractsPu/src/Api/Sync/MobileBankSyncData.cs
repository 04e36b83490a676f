using System;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
	/// <summary>
	/// Bank sync state for one automation type; a null AutomationType is described in the summary
	/// below.
	/// </summary>
	public class MobileBankSyncData
	{
		/// <summary>
		/// Тип автоматизации. Если для организации производится только 
        /// банк с признаком ThroughIntegrationApplicationOnly, то свойство AutomationType не заполняется.
		/// </summary>
		public MobileBankAccountAutomationType? AutomationType { get; set; }

		/// <summary>
		/// Дата начала (последний синхронизированный день)
		/// </summary>
		public DateTime Date { get; set; }

        /// <summary>
        /// Дата и время последнего обновления (в UTC).
        /// Доступно с API v2.81 
        /// </summary>
        public DateTime UpdatedTime { get; set; }
    }
}
