/*
 * Payment outcome values 0 to 2. InProgress is an alias of InProcess, and Fail is an alias of
 * Failed.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
    public enum MobileBankPayResultStatus
    {
        InProcess,
        Success,
        Failed,

        InProgress = InProcess,
        Fail = Failed,
    }
}
