/*
 * Two outcomes: Success is 0, which is also the default value, and Timeout is 1.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api
{
    public enum MobilePushApproveResult
    {
        Success,
        Timeout,
    }
}
