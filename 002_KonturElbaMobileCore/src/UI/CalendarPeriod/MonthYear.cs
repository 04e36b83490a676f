/*
 * Pairs a month and a year taken from a nullable date and compares them by value.
 */
using System;

namespace Kontur.Elba.Mobile.Core.UI.CalendarPeriod
{
    public class MonthYear
    {
        public int Month { get; }
        public int Year { get; }

        public MonthYear(DateTime? date)
        {
            // A null date gives -1 for both, which the calendar helpers test for.
            Month = date?.Month ?? -1; 
            Year = date?.Year ?? -1;
        }
        
        public override bool Equals(object obj)
        {
            var p = obj as MonthYear;
            if (p == null)
            {
                return false;
            }
 
            return Month == p.Month && Year == p.Year;
        }
 
        /// <summary>
        /// XOR of the two parts, so equal pairs hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Month.GetHashCode() ^ Year.GetHashCode();
        }
    }
}
