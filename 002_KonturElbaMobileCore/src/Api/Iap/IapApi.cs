/*
 * Talks to the in-app purchase endpoints. One method posts purchase data for server confirmation.
 * The other fetches the available offers and maps them to local domain offers. Neither call sets
 * an organization id, so both work at the account level.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Iap;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Iap;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Iap;

namespace Kontur.Elba.Mobile.Core.Api.Iap
{
    public class IapApi : IIapApi
    {
        private readonly IElbaEndpoint elba;

        public IapApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        public async Task<bool> ConfirmPayment(MobilePurchaseData purchaseData)
        {
            // The boolean comes straight from the server response and is the confirmation outcome.
            // The purchase data is sent unchanged as JSON.
            return await HttpHelpers.PostTo(elba, "MobileInAppPurchase/ConfirmPayment")
                                    .WithJsonBody(purchaseData)
                                    .ExecuteAsync<bool>()
                                    .ConfigureAwait(false);
        }

        public async Task<DomainModel.Iap.Offer[]> GetOffers(CancellationToken? cancellationToken = null)
        {
            // Only this call accepts a cancellation token, and it forwards that token to the HTTP
            // request.
            var offers = await HttpHelpers.Get(elba, "MobileInAppPurchase/GetOffers")
                          .ExecuteAsync<MobileOffer[]>(cancellationToken)
                          .ConfigureAwait(false);

            // The response goes through EmptyIfNull before each offer is converted with
            // Converter.ToLocal.
            return offers
                .EmptyIfNull()
                .Select(x => Converter.ToLocal(x))
                .ToArray();
        }
    }
}
