/*
 * Android implementation of the in-app purchase service: the purchase queue always reports empty,
 * and every store operation throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Iap;
using Kontur.Elba.Mobile.Core.DomainModel.Iap;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Iap;

namespace Kontur.Elba.Mobile.AndroidElba.Services
{
    public class IapCrossplatformService : IIapCrossplatformService
    {
        public bool IsPurchaseQueueEmpty()
        {
            // Always true, because this implementation never queues a purchase.
            return true;
        }

        public Task LoadPricesFromStore(IEnumerable<Tariff> tariffs, CancellationToken? cancellationToken)
        {
            // These throw synchronously when called rather than returning a faulted Task, so no
            // task is ever handed back to await.
            throw new NotSupportedException();
        }

        public Task<MobilePurchaseData> MakePurchase(Tariff tariff, IEnumerable<Tariff> currentTariffs, Func<MobilePurchaseData, Task<bool>> confirmPaymentDelegate)
        {
            throw new NotSupportedException();
        }

        public Task<MobilePurchaseData> TryCompleteTransaction(Func<CancellationToken?, Task<Tariff[]>> getTariffsWithActualPrice, Func<MobilePurchaseData, Task<bool>> confirmPaymentDelegate, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }
    }
}
