namespace Kontur.Elba.Mobile.Core.UI.CalendarPeriod
{
    /// <summary>
    /// Where a day stands relative to the selected period.
    /// </summary>
    public enum DayPosition
    {
        NONE,
        SINGLE,
        NextTo = SINGLE,
        START,
        Start = START,
        BETWEEN,
        Middle = BETWEEN,
        END,
        End = END,
        EMPTY,
        Outside = EMPTY,
    }
}
