/*
 * Feature switches with explicit values. FeatureForTest is 100500, apart from the 1 to 4 range,
 * and OnlineSelfInsurance equals SelfInsurance (2).
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
    public enum MobileToggledFeature
    {
        FeatureForTest = 100500,
        Szvm = 1,
        SelfInsurance = 2,

        BuhReports = 3,
        Payments = 4,

        OnlineSelfInsurance = SelfInsurance,
    }
}
