/*
 * Two outcomes with implicit values 0 and 1. Ok is an alias of Success.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Documents
{
    public enum BankAccountDeleteResult
    {
        Success,
        CantDelete,

        Ok = Success,
    }
}
