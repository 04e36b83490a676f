/*
 * Reports the status of cancelling a DSS operation together with a saga step value.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS
{
    public class MobileDssOperationCancellationResult
    {
        public MobileDssOperationCancellationStatus CancellationStatus { get; set; }
        public MobileDssSagaStep Step { get; set; }
    }
}
