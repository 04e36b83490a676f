/*
 * Describes a DSS operation by its saga step and two integers: remaining minutes and a
 * confirmation wait time.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS
{
    public class MobileDssOperationStatus
    {
        public MobileDssSagaStep Step { get; set; }
        public int RemainingMinutes { get; set; }
        public int SessionConfirmationWaitTime { get; set; }
    }
}
