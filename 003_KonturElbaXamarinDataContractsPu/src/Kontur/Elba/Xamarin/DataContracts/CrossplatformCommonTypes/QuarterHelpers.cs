/*
 * Month and quarter enums numbered from 1 with Russian captions, plus helpers that convert month
 * numbers to quarters and back, build a quarter's last day and format quarters as Roman numerals.
 * The conversions are plain integer arithmetic and casts with no range checks, so out-of-range
 * input produces unnamed enum values or DateTime errors. ToRomanNumerals rejects such values
 * explicitly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kontur.Elba.Xamarin.DataContracts.CrossplatformCommonTypes
{
    /// <summary>
    /// Values equal calendar month numbers, so DateTime.Month can be cast straight to this type.
    /// There is no 0 member, so a default value has no name.
    /// </summary>
    public enum CrossplatformMonth
    {
        [CrossplatformTools.EnumDescription.EnumMemberDesc("Январь")] January = 1,
        [CrossplatformTools.EnumDescription.EnumMemberDesc("Февраль")] February = 2,
        [CrossplatformTools.EnumDescription.EnumMemberDesc("Март")] March = 3,
        [CrossplatformTools.EnumDescription.EnumMemberDesc("Апрель")] April = 4,
        [CrossplatformTools.EnumDescription.EnumMemberDesc("Май")] May = 5,
        [CrossplatformTools.EnumDescription.EnumMemberDesc("Июнь")] June = 6,
        [CrossplatformTools.EnumDescription.EnumMemberDesc("Июль")] July = 7,
        [CrossplatformTools.EnumDescription.EnumMemberDesc("Август")] August = 8,
        [CrossplatformTools.EnumDescription.EnumMemberDesc("Сентябрь")] September = 9,
        [CrossplatformTools.EnumDescription.EnumMemberDesc("Октябрь")] October = 10,
        [CrossplatformTools.EnumDescription.EnumMemberDesc("Ноябрь")] November = 11,
        [CrossplatformTools.EnumDescription.EnumMemberDesc("Декабрь")] December = 12,
    }

    /// <summary>
    /// Values 1 to 4 double as the quarter number in the arithmetic below.
    /// </summary>
    public enum CrossplatformQuarter
    {
        [CrossplatformTools.EnumDescription.EnumMemberDesc("I квартал")] FirstQuarter = 1,
        [CrossplatformTools.EnumDescription.EnumMemberDesc("II квартал")] SecondQuarter = 2,
        [CrossplatformTools.EnumDescription.EnumMemberDesc("III квартал")] ThirdQuarter = 3,
        [CrossplatformTools.EnumDescription.EnumMemberDesc("IV квартал")] FourthQuarter = 4,
    }

    public static class QuarterHelpers
    {
        public static CrossplatformQuarter QuarterByDate(this DateTime dateTime)
        {
            return QuarterByMonth(dateTime.Month);
        }

        /// <summary>
        /// Quarters from the first up to and including the given one. For example, ThirdQuarter
        /// gives First, Second and Third, and a value below 1 gives none.
        /// </summary>
        public static IEnumerable<CrossplatformQuarter> QuartersTill(CrossplatformQuarter quarter)
        {
            return Segment(1, (int) quarter).Select(x => (CrossplatformQuarter) x);
        }

        /// <summary>
        /// Inclusive integer range that is empty when finish is before start. It is public here and
        /// also used by QuartersTill.
        /// </summary>
        public static IEnumerable<int> Segment(int start, int finish)
        {
            var count = finish - start + 1;
            return count <= 0 ? Enumerable.Empty<int>() : Enumerable.Range(start, count);
        }

        public static CrossplatformQuarter QuarterByMonth(int month)
        {
            // Integer division groups months in threes: month 5 gives 4/3 + 1 = 2, and month 12
            // gives 4. The month isn't range-checked, so 13 yields the unnamed value 5.
            return (CrossplatformQuarter) ((month - 1) / 3 + 1);
        }

        public static int FirstMonth(this CrossplatformQuarter quarter)
        {
            // Quarter 2 gives 6 - 2 = 4. SecondMonth then gives 5, and LastMonth gives 6.
            return (int) quarter * 3 - 2;
        }

        public static int SecondMonth(this CrossplatformQuarter quarter)
        {
            return (int) quarter * 3 - 1;
        }

        public static int LastMonth(this CrossplatformQuarter quarter)
        {
            return (int) quarter * 3;
        }

        public static DateTime GetLastQuarterDate(int year, CrossplatformQuarter quarter)
        {
            // Starts on the first day of the quarter's last month. A quarter outside 1 to 4 makes
            // the month invalid, and the DateTime constructor throws.
            var date = new DateTime(year, LastMonth(quarter), 1);
            // Moves to the first day of the following month. For FourthQuarter this crosses into
            // January of the next year.
            date = date.AddMonths(1);
            // Steps back one day to the quarter's final day, so month lengths and leap years come
            // from DateTime. For example, FourthQuarter ends on 31 December.
            return date.AddDays(-1);
        }

        public static string ToRomanNumerals(this CrossplatformQuarter quarter)
        {
            switch (quarter)
            {
                case CrossplatformQuarter.FirstQuarter:
                    return "I";
                case CrossplatformQuarter.SecondQuarter:
                    return "II";
                case CrossplatformQuarter.ThirdQuarter:
                    return "III";
                case CrossplatformQuarter.FourthQuarter:
                    return "IV";
                default:
                    // Any value outside 1 to 4, such as one cast from 0, throws.
                    throw new ArgumentOutOfRangeException(nameof(quarter), quarter, null);
            }
        }
    }
}
