/*
 * Three outcomes with implicit values 0, 1 and 2. Every other name is an alias, so Repeated and
 * ActivateTrial both equal Trial (1).
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api
{
    public enum MobileBonusActivationResult
    {
        IpFirstYearPremium,
        Trial,
        Fail,

        Activated = IpFirstYearPremium,
        CreateIpFirstYearPremium = IpFirstYearPremium,
        Repeated = Trial,
        ActivateTrial = Trial,
        Failed = Fail,
    }
}
