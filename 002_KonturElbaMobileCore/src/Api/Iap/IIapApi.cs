/*
 * Fetches purchase offers, with an optional cancellation token, and confirms a purchase to the
 * server, which answers with a bool.
 */
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.Iap;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Iap;

namespace Kontur.Elba.Mobile.Core.Api.Iap
{
    public interface IIapApi
    {
        Task<Offer[]> GetOffers(CancellationToken? cancellationToken=null);
        Task<bool> ConfirmPayment(MobilePurchaseData purchaseData);
    }
}
