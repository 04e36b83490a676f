namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api
{
    public enum MobileBonusActivationResult
    {
        IpFirstYearPremium,
        Trial,
        Fail,
    }
}
