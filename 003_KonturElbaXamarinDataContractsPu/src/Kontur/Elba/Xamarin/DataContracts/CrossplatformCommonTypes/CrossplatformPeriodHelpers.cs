/*
 * Extension helpers that expand a CrossplatformPeriod into its individual calendar days. Days asks
 * SplitByMonths for one sub-period per month the period touches, each clipped to the original
 * period through IntersectWith. It then emits every day number from each piece's start day to its
 * end day. SplitByMonths builds whole months for every year spanned, skips to the start month and
 * takes as many months as the period covers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kontur.Elba.Xamarin.DataContracts.CrossplatformCommonTypes
{
    public static class CrossplatformPeriodHelpers
    {
        /// <summary>
        /// Возвращает список дней, входящих в период
        /// </summary>
        public static IEnumerable<DateTime> Days(this CrossplatformPeriod period)
        {
            // Uses month.StartDate.Month for every day, which holds only because each piece lies
            // inside a single month. A period from the 20th of one month to the 5th of the next
            // yields days 20 to month end, then 1 to 5.
            var r = from month in period.SplitByMonths()
                from day in Segment(month.StartDate.Day, month.EndDate.Day)
                select new DateTime(month.Year, month.StartDate.Month, day);
            return r;
        }

        /// <summary>
        /// Разбивает период на месяцы
        /// </summary>
        private static IEnumerable<CrossplatformPeriod> SplitByMonths(this CrossplatformPeriod period)
        {
            // Lazily lists all twelve months of each year from the start year through the end
            // year, in calendar order.
            var r = from year in Segment(period.StartDate.Year, period.EndDate.Year)
                from month in Enumerable.Range(1, 12)
                select CrossplatformPeriod.ForMonth(year, month);

            // Zero-based index of the start month within the first year, used to skip the earlier
            // months.
            var monthFrom = period.StartDate.Month - 1;
            // Inclusive month count. For example, November of one year to February of the next
            // gives 1*12 + (2 - 11) + 1 = 4.
            var countMonth = (period.EndDate.Year - period.StartDate.Year) * 12 + 
                (period.EndDate.Month - period.StartDate.Month) + 1;

            // Clips each whole month to the period so the first and last pieces start and end on
            // the period's own days. ToArray runs the query once.
            return r.Skip(monthFrom).Take(countMonth).Select(period.IntersectWith).ToArray();
        }

        private static DateTime MaxDate(DateTime d1, DateTime d2)
        {
            return d1 > d2 ? d1 : d2;
        }

        /// <summary>
        /// Returns d2 when d1 is null. Otherwise it returns the earlier of the two.
        /// </summary>
        private static DateTime MinDate(DateTime? d1, DateTime d2)
        {
            return d1.HasValue && d1 < d2 ? d1.Value : d2;
        }
        
        private static CrossplatformPeriod IntersectWith(this CrossplatformPeriod period, CrossplatformPeriod other)
        {
            // The intersection takes the later start and the earlier end of the two periods.
            return new CrossplatformPeriod(MaxDate(period.StartDate, other.StartDate), MinDate(period.EndDate, other.EndDate));
        }

        /// <summary>
        /// Inclusive range from start to finish. For example, 3..5 gives 3, 4, 5; 3..3 gives 3; and
        /// 5..3 gives nothing.
        /// </summary>
        private static IEnumerable<int> Segment(int start, int finish)
        {
            var count = finish - start + 1;
            return count <= 0 ? Enumerable.Empty<int>() : Enumerable.Range(start, count);
        }
    }
}
