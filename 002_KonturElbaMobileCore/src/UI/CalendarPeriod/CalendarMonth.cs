/*
 * Holds one month of the calendar as a grid of weeks with its number, year and display name.
 */
using System;
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.UI.CalendarPeriod
{
    public class CalendarMonth
    {
        public int Month;
        public int Year;
        public string Name;
        /// <summary>
        /// Each inner list is one week row and may include days owned by neighbouring months.
        /// </summary>
        public readonly List<List<CalendarDay>> WeekDays;

        public CalendarMonth(DateTime yearMonth, List<List<CalendarDay>> weekDays)
        {
            Month = yearMonth.Month;
            Year = yearMonth.Year;
            Name = DateTimeHelpers.GetMonthName(yearMonth);

            WeekDays = weekDays;
        }
        
        /// <summary>
        /// Flattens the weeks in order into a new list on every call, spill-over days included.
        /// </summary>
        public List<CalendarDay> GetAllDays()
        {
            var allDays = new List<CalendarDay>();
            foreach (var week in WeekDays)
                allDays.AddRange(week);

            return allDays;
        }
    }
}
