/*
 * Declares what callers need for a store purchase: offers with their current store prices, buying
 * a tariff against the tariffs given as current, and finishing a pending transaction.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.Iap;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Iap;

namespace Kontur.Elba.Mobile.Core.Business.Iap
{
	/// <summary>
	/// Tariff purchases in the store and their confirmation by the server.
	/// </summary>
	public interface IIapService
	{
		/// <summary>
		/// The token is nullable, so a caller may pass none.
		/// </summary>
		Task<Offer[]> GetOffersWithActualPrice(CancellationToken? cancellationToken);

		Task<MobilePurchaseData> MakePurchase(Tariff tariff, IEnumerable<Tariff> currentTariffs);

		/// <summary>
		/// Takes a required token, unlike MakePurchase, which cannot be cancelled.
		/// </summary>
		Task<MobilePurchaseData> TryCompleteTransaction(CancellationToken cancellationToken);

		bool IsPurchaseCompleted();

		bool IsAbonentAllowedToPurchase();
	}
}
