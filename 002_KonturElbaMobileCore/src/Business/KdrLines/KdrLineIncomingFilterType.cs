namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    /// <summary>
    /// Direction filter of the money list. Debit is money coming in ("Поступления"), Credit is
    /// money going out ("Списания"); the other names stand for the same values. Kept in saved
    /// filters as a number, so members keep their values.
    /// </summary>
    public enum KdrLineIncomingFilterType
    {
        All,
        None = All,
        Debit,
        Incoming = Debit,
        Credit,
        Outgoing = Credit,
        Writeoff = Credit
    }
}
