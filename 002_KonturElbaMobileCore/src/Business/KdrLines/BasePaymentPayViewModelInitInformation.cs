namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    /// <summary>
    /// Common base of the data a payment screen is opened with.
    /// </summary>
    public abstract class BasePaymentPayViewModelInitInformation
    {
    }
}
