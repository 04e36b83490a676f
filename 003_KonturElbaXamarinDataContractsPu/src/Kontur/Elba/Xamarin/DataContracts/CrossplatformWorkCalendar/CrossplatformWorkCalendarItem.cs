/*
 * Pairs a date with a calendar item type, both set only by the constructor. The date is stored
 * with any time of day, and a time part would stop the item matching the service's date-only
 * lookups.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.CrossplatformWorkCalendar
{
    public class CrossplatformWorkCalendarItem
    {
        public CrossplatformWorkCalendarItem(DateTime date, CrossplatformWorkCalendarItemType type)
        {
            Date = date;
            Type = type;
        }

        public DateTime Date { get; private set; }
        public CrossplatformWorkCalendarItemType Type { get; private set; }
    }
}
