namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    /// <summary>
    /// Which of the two document lists a query or filter belongs to. Kept in saved filters, so
    /// members keep their values.
    /// </summary>
    public enum DocumentsQuerieMode
    {
        Outcoming,
        Incoming
    }
}
