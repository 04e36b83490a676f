/*
 * Coordinates in-app purchases between the backend API and the platform store service. Offers come
 * from the API, the store prices their tariffs, and any tariff left unpriced makes the load throw.
 * Purchases and pending transactions go through the store service, which is handed ConfirmPayment
 * so it can report each purchase to the backend.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Api.Iap;
using Kontur.Elba.Mobile.Core.DomainModel.Iap;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Iap;

namespace Kontur.Elba.Mobile.Core.Business.Iap
{
	public class IapService : IIapService
	{
		public IapService(IIapApi iapApi, IIapCrossplatformService iapCrossplatformService, IApplicationState applicationState, IAbonentContext abonentContext)
		{
			this.iapApi = iapApi;
			this.iapCrossplatformService = iapCrossplatformService;
			this.applicationState = applicationState;
			this.abonentContext = abonentContext;
		}

		public async Task<Offer[]> GetOffersWithActualPrice(CancellationToken? cancellationToken)
		{
			var offers = await iapApi.GetOffers(cancellationToken);
			await iapCrossplatformService.LoadPricesFromStore(offers.SelectMany(x => x.Tariffs), cancellationToken);

			// Runs over the same tariff objects the store just priced, so a price the store did
			// not supply becomes an exception here.
			EnsurePricesWasLoaded(offers);

			return offers;
		}

		public async Task<Tariff[]> GetTariffsWithActualPrice(CancellationToken? cancellationToken)
		{
			var offers = await iapApi.GetOffers(cancellationToken);
			var tariffs = offers.SelectMany(x => x.Tariffs);

			await iapCrossplatformService.LoadPricesFromStore(tariffs, cancellationToken);

			EnsurePricesWasLoaded(offers);

			return tariffs.ToArray();
		}

		private static void EnsurePricesWasLoaded(Offer[] offers)
		{
			var tariffsWithUnknownPrice = offers
				.SelectMany(x => x.Tariffs)
				.Where(x => !x.Price.HasValue)
				.ToArray();

			if (tariffsWithUnknownPrice.Any())
			{
				// For example, two unpriced tariffs with product ids A and B give a message ending
				// in "A, B".
				var tariffsIds = string.Join(", ", tariffsWithUnknownPrice.Select(x => x.AppStoreProductId));
				throw new Exception("Tariffs with unknown prices found: " + tariffsIds);
			}
		}

		public Task<MobilePurchaseData> MakePurchase(Tariff tariff, System.Collections.Generic.IEnumerable<Tariff> currentTariffs)
		{
			return iapCrossplatformService.MakePurchase(tariff, currentTariffs, ConfirmPayment);
		}

		public Task<MobilePurchaseData> TryCompleteTransaction(CancellationToken cancellationToken)
		{
			// The tariff loader and the confirmation step are passed as delegates for the store
			// service to call.
			return iapCrossplatformService.TryCompleteTransaction(GetTariffsWithActualPrice, ConfirmPayment, cancellationToken);
		}

		public async Task<bool> ConfirmPayment(MobilePurchaseData purchaseData)
		{
			var isSucceded = false;
			// Makes up to retryCount (3) attempts and stops at the first true; after three false
			// replies the result is false, and an exception from the API is not caught here.
			for (var i = 0; i < retryCount; i++)
			{
				isSucceded = await iapApi.ConfirmPayment(purchaseData);
				if (isSucceded)
					break;
			}

			return isSucceded;
		}

		public bool IsPurchaseCompleted()
		{
			return iapCrossplatformService.IsPurchaseQueueEmpty();
		}

		public bool IsAbonentAllowedToPurchase()
		{
			var appState = applicationState.IapApplicationState;

			// A purchase is allowed when no IAP state is stored, when the stored purchase is
			// completed, or when it belongs to the current abonent; otherwise another account has
			// an unfinished purchase.
			return appState == null || appState.Completed || appState.AbonentId == abonentContext.Require();
		}

		private const int retryCount = 3;
		private readonly IIapApi iapApi;
		private readonly IIapCrossplatformService iapCrossplatformService;
		private readonly IApplicationState applicationState;
		private readonly IAbonentContext abonentContext;
	}
}
