/*
 * Models one cell of a month grid and classifies it against a selected period that may be null or
 * only half set. Owner tells whether the cell belongs to the shown month or spills over from the
 * month before or after. Because the helpers use lifted comparisons, a null period or a null end
 * makes the affected comparisons false instead of throwing.
 */
using System;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.UI.CalendarPeriod
{
    public class CalendarDay
    {
        public DateTime Date;
        public readonly DayOwner Owner;
        public int Day => Date.Day;
        public DayPosition Position;
        public bool Disabled;
        
        public CalendarDay(DateTime date, DayOwner owner, bool disabled)
        {
            Date = date;
            Owner = owner;
            Disabled = disabled;
        }
    }
    
    public static class CalendarHelper
    {
        /// <summary>
        /// True in three cases. The first is a previous-month cell in the start month when the end
        /// month differs. The second is a next-month cell in the end month when the start month
        /// differs. The third is a day strictly inside the period that lies in neither end month.
        /// Example, for a period from 20 Jan to 10 Mar of one year: in the February grid, 25 Jan
        /// (LAST_MONTH), 2 Mar (NEXT_MONTH) and 15 Feb each return true.
        /// </summary>
        public static bool IsEmptyAndBetweenMonths(this CalendarDay day, MobileNullablePeriod selectedPeriod)
        {
            // A null period or date gives -1 for both month and year, which fails every check in
            // calendarNotEmpty.
            MonthYear startMonthYear = new MonthYear(selectedPeriod?.StartDate);
            MonthYear endMonthYear = new MonthYear(selectedPeriod?.EndDate);

            
            var yearNow = day.Date.Year;
            var calendarNotEmpty =
                startMonthYear.Month != -1 
                && startMonthYear.Year != -1
                && endMonthYear.Month != -1
                && endMonthYear.Year != -1
                && (yearNow == startMonthYear.Year || yearNow == endMonthYear.Year)
                && day.Owner == DayOwner.LAST_MONTH
                && startMonthYear.Month == day.Date.Month 
                && endMonthYear.Month != day.Date.Month;

            // Does not require a start date, since a -1 start month never equals a real month.
            var calendarIsEmpty = day.Owner == DayOwner.NEXT_MONTH 
                && startMonthYear.Month != day.Date.Month 
                && endMonthYear.Month == day.Date.Month;
            
            // Compares months only, not years.
            var between = selectedPeriod?.StartDate < day.Date
                && selectedPeriod?.EndDate > day.Date
                && startMonthYear.Month != day.Date.Month;
            
            return calendarNotEmpty || calendarIsEmpty || between && endMonthYear.Month != day.Date.Month;
        }

        public static bool IsEnd(this CalendarDay day, MobileNullablePeriod selectedPeriod)
        {
            // DateTime equality includes the time of day, so a start or end with a time part never
            // matches.
            return day.Date == selectedPeriod?.EndDate;
        }
        
        public static bool IsBetween(this CalendarDay day, MobileNullablePeriod selectedPeriod)
        {
            // Both ends are excluded, so the start and end days are not between.
            return selectedPeriod?.StartDate != null && selectedPeriod.EndDate != null
                && day.Date > selectedPeriod?.StartDate && day.Date < selectedPeriod?.EndDate;
        }
        
        public static bool IsStart(this CalendarDay day, MobileNullablePeriod selectedPeriod)
        {
            return day.Date == selectedPeriod?.StartDate;
        }

        public static bool IsSingleSelected(this CalendarDay day, MobileNullablePeriod selectedPeriod)
        {
            // True when the day equals the start and the end is null or the same day. A null
            // period yields false.
            return selectedPeriod?.StartDate == day.Date && (selectedPeriod == null || selectedPeriod.EndDate == null)
                || selectedPeriod?.StartDate == day.Date &&
                (selectedPeriod?.EndDate == null || selectedPeriod?.EndDate == day.Date);
        }

        public static bool IsThisMonth(this CalendarDay day)
        {
            return day.Owner == DayOwner.THIS_MONTH;
        }
        
        public static bool IsJanuary(this CalendarMonth month)
        {
            return month.Month == 1;
        }
        
        public static bool IsDecember(this CalendarMonth month)
        {
            return month.Month == 12;
        }
    }
}
