/*
 * Pairs a tax receiver type with a contribution sum.
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
    public class MobileSelfInsuranceUpdate
    {
        public MobileTaxReceiver Type { get; set; }
        public decimal Sum { get; set; }
    }
}
