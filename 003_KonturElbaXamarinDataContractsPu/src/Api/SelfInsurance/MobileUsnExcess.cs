/*
 * Holds an automatic sum and an optional manual sum. HasExcess uses the manual sum whenever it is
 * set, so a ManualSum of 0 with an AutoSum of 500 gives false.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
    public class MobileUsnExcess
    {
        public decimal AutoSum { get; set; }
        public decimal? ManualSum { get; set; }
        public bool HasExcess => (ManualSum ?? AutoSum) > 0;
    }
}
