namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    /// <summary>
    /// Place of a payment method in the list, for its look: first, second, last, or none of these.
    /// </summary>
    public enum PaymentOrderType
    {
        None,
        First,
        Second,
        Last
    }
}
