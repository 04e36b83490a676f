/*
 * Result of a cancellation with two values, 1 and 2, and two aliases of them. No member is 0, so a
 * default value has no name.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS
{
    public enum MobileDssOperationCancellationStatus
    {
        CanceledSuccessfully = 1,
        CannotBeCanceled = 2,

        Cancelled = CanceledSuccessfully,
        NotCancelled = CannotBeCanceled,
    }
}
