/*
 * Contract for the store side of in-app purchases: loading store prices for tariffs, buying a
 * tariff, and finishing a queued purchase, each handing the purchase data to a confirmation
 * delegate that answers true or false.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.Iap;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Iap;

namespace Kontur.Elba.Mobile.Core.Business.Iap
{
	/// <summary>
	/// The platform store: prices of tariffs, purchases and the queue of unfinished ones.
	/// </summary>
	public interface IIapCrossplatformService
	{
		bool IsPurchaseQueueEmpty();

		Task LoadPricesFromStore(IEnumerable<Tariff> tariffs, CancellationToken? cancellationToken);

		Task<MobilePurchaseData> MakePurchase(Tariff tariff, IEnumerable<Tariff> currentTariffs, Func<MobilePurchaseData, Task<bool>> confirmPaymentDelegate);

		/// <summary>
		/// Gets tariffs through a loader that accepts an optional token, not as a ready list like
		/// MakePurchase.
		/// </summary>
		Task<MobilePurchaseData> TryCompleteTransaction(Func<CancellationToken?, Task<Tariff[]>> getTariffsWithActualPrice, Func<MobilePurchaseData, Task<bool>> confirmPaymentDelegate, CancellationToken cancellationToken);
	}
}
