namespace Kontur.Elba.Mobile.Core.UI.CalendarPeriod
{
    /// <summary>
    /// The month a cell of a month grid belongs to.
    /// </summary>
    public enum DayOwner
    {
        THIS_MONTH,
        PREVIOUS_MONTH,
        LAST_MONTH = PREVIOUS_MONTH,
        NEXT_MONTH,
    }
}
