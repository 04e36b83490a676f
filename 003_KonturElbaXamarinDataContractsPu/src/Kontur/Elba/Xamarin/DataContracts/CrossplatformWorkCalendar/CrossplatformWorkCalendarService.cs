/*
 * Decides working days from Saturday and Sunday weekends plus a list of calendar items. An item
 * either turns a weekend day into a workday or makes a weekday a holiday. It moves dates to
 * working days, adds working days and counts them. Every check scans the whole item list. The
 * nested Factory reads the embedded WorkCalendar.csv resource once in its constructor and gives
 * the parsed items to each service it creates, while CreateWithItems does not read the resource.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformCommonTypes;

namespace Kontur.Elba.Xamarin.DataContracts.CrossplatformWorkCalendar
{
    public class CrossplatformWorkCalendarService
    {
        /// <summary>
        /// Kept as passed in, so a lazy sequence is enumerated again on every lookup.
        /// </summary>
        private readonly IEnumerable<CrossplatformWorkCalendarItem> workCalendarItems;

        public CrossplatformWorkCalendarService(IEnumerable<CrossplatformWorkCalendarItem> workCalendarItems)
        {
            this.workCalendarItems = workCalendarItems;
        }

        /// <summary>
        /// Returns the date itself if it is a working day, otherwise the next working day, keeping
        /// the time of day.
        /// </summary>
        public DateTime MoveToWorkday(DateTime date)
        {
            return GetNearestWorkday(date, false);
        }

        /// <summary>
        /// Same as MoveToWorkday but searches earlier dates.
        /// </summary>
        public DateTime MoveToWorkdayBackwards(DateTime date)
        {
            return GetNearestWorkday(date, true);
        }

        /// <summary>
        /// Each iteration steps one calendar day and then skips non-working days in the same
        /// direction, so each iteration moves exactly one working day. For example, with no items,
        /// Friday plus 1 gives Saturday, which becomes Monday. A non-working start is not moved
        /// first, so Saturday plus 1 is also Monday.
        /// </summary>
        public DateTime AddDays(DateTime date, int days)
        {
            if (days == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(days), "Количество дней не может быть равно нолю");
            }

            var moveBackwards = days < 0;
            var result = date;
            // Math.Abs throws OverflowException when days is int.MinValue.
            for (var i = 0; i < Math.Abs(days); i++)
            {
                result = GetNearestWorkday(result.AddDays(moveBackwards ? -1 : 1), moveBackwards);
            }

            return result;
        }

        /// <summary>
        /// Each day of the period is checked against the full item list.
        /// </summary>
        public int WorkdaysCount(CrossplatformPeriod period)
        {
            return period.Days().Where(IsWorkingDay).Count();
        }

        /// <summary>
        /// Walks one day at a time in the chosen direction and returns the start date when it
        /// already is a working day.
        /// </summary>
        private DateTime GetNearestWorkday(DateTime date, bool moveBackwards)
        {
            while (IsNonWorkingDay(date))
            {
                date = date.AddDays(moveBackwards ? -1 : 1);
            }

            return date;
        }

        public bool IsWorkingDay(DateTime date)
        {
            return !IsNonWorkingDay(date);
        }

        /// <summary>
        /// The time of day is dropped because items are matched by exact DateTime equality. A
        /// weekend day is non-working unless it is listed as a Workday, and a weekday only if it is
        /// listed as a Holiday. A Holiday item on a weekend or a Workday item on a weekday has no
        /// effect.
        /// </summary>
        private bool IsNonWorkingDay(DateTime date)
        {
            var d = date.Date;
            return (IsWeekend(d) && !IsSpecialWorkday(d)) || (!IsWeekend(d) && IsHoliday(d));
        }

        private bool IsSpecialWorkday(DateTime date)
        {
            return workCalendarItems.Any(calendarItem =>
                calendarItem.Date.Equals(date) && calendarItem.Type == CrossplatformWorkCalendarItemType.Workday);
        }

        private bool IsHoliday(DateTime date)
        {
            return workCalendarItems.Any(calendarItem =>
                calendarItem.Date.Equals(date) && calendarItem.Type == CrossplatformWorkCalendarItemType.Holiday);
        }

        private static bool IsWeekend(DateTime date)
        {
            return date.DayOfWeek == DayOfWeek.Sunday || date.DayOfWeek == DayOfWeek.Saturday;
        }

        /// <summary>
        /// Copies the stream into memory in 1024-byte chunks until Read returns 0, which marks the
        /// end of the stream.
        /// </summary>
        private static byte[] ReadToEnd(Stream stream)
        {
            var buffer = new byte[1024];
            var temp = new MemoryStream();
            var read = 0;
            do
            {
                read = stream.Read(buffer, 0, 1024);
                temp.Write(buffer, 0, read);
            } while (read > 0);

            return temp.ToArray();
        }

        /// <summary>
        /// Matching ignores case, and an unknown name throws ArgumentException.
        /// </summary>
        private static T ParseEnum<T>(string s)
        {
            return (T)Enum.Parse(typeof(T), s, true);
        }

        /// <summary>
        /// Parses the resource in its constructor, so reading cost and parse errors come when the
        /// Factory is built, not in Create.
        /// </summary>
        public class Factory
        {
            private readonly CrossplatformWorkCalendarItem[] itemsFromFile;

            public Factory()
            {
                var assembly = typeof(CrossplatformWorkCalendarService).GetTypeInfo().Assembly;
                // Matches any resource name ending in WorkCalendar.csv, ignoring case and
                // namespace prefix; First throws InvalidOperationException when none matches.
                var resourceName = assembly.GetManifestResourceNames().First(x => x.EndsWith("WorkCalendar.csv", StringComparison.OrdinalIgnoreCase));
                var stream = assembly.GetManifestResourceStream(resourceName);

                var fileContent = new List<string>();
                using (var sr = new StreamReader(new MemoryStream(ReadToEnd(stream))))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                        fileContent.Add(line);
                }

                itemsFromFile = fileContent
                    .Select(line =>
                    {
                        // A line needs a date and a type separated by ';', and any further
                        // sections are ignored. A blank line makes DateTime.Parse throw, and a
                        // line without ';' fails at sections[1].
                        var sections = line.Split(';');

                        // Parsed with the ru-RU culture, so dates in the dd.MM.yyyy form are read
                        // day first.
                        var date = DateTime.Parse(sections[0].Trim(), new CultureInfo("ru-RU"));
                        var type = ParseEnum<CrossplatformWorkCalendarItemType>(sections[1].Trim());

                        return new CrossplatformWorkCalendarItem(date, type);
                    }).ToArray();
            }

            /// <summary>
            /// Static, so it needs no Factory instance and never reads the embedded resource.
            /// </summary>
            public static CrossplatformWorkCalendarService CreateWithItems(IEnumerable<CrossplatformWorkCalendarItem> items)
            {
                return new CrossplatformWorkCalendarService(items);
            }

            /// <summary>
            /// Every service made here shares the same parsed array.
            /// </summary>
            public CrossplatformWorkCalendarService Create()
            {
                return new CrossplatformWorkCalendarService(itemsFromFile);
            }
        }
    }
}
