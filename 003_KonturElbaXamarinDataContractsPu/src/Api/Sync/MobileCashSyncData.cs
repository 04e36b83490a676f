using System;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.CashIntegrations;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
	/// <summary>
	/// Cash-register sync state; ProviderType is null when no provider is set.
	/// </summary>
	public class MobileCashSyncData
	{
		/// <summary>
		/// Тип автоматизации
		/// </summary>
		public MobileCashIntegrationProviderType? ProviderType { get; set; }

		/// <summary>
		/// Дата начала (последний синхронизированный день)
		/// </summary>
		public DateTime Date { get; set; }
	}
}
