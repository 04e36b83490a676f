/*
 * Builds a scrollable calendar of months for picking a date range and hands the chosen range back
 * to the caller. Init must run first: it fills Months, each a list of seven-day weeks padded with
 * neighbouring-month days, then replays any incoming period. Each tap goes through ChangePeriod,
 * which updates Period and, through SetDayLocation, re-marks day positions in the months touched
 * by both the new and the previous selection. Save either passes the range to a supplied callback
 * or sets NeedSave and dismisses, and Output then reports Period and NeedSave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.CalendarPeriod;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class FilterSelectPeriodViewModel : ElbaViewModel, IInitableModel<FilterSelectPeriodViewModelInputData>, IModalPage
    {
        public List<CalendarMonth> Months;
        /// <summary>
        /// Picks the month holding the period's end date, or the current month when there is no
        /// end; it is null when that month lies outside Months.
        /// </summary>
        public CalendarMonth CurrentMonth => Period?.EndDate != null ? Months.SingleOrDefault(x => x.Year == Period.EndDate.Value.Year && x.Month == Period.EndDate.Value.Month) : Months.SingleOrDefault(x => x.Year == DateTime.Now.Year && x.Month == DateTime.Now.Month);
        public MobileNullablePeriod Period { get; set; }
        public string PeriodText => Period == null ? "За всё время" : DateTimeHelpers.GetShortSpellingPeriod(Period);
        public string YearLabel = "";

        /// <summary>
        /// When set, Save hands the range to this callback instead of dismissing the page.
        /// </summary>
        private Func<MobilePeriod, IActionResult> SpecialReactionOnSelect { get; set; }
        /// <summary>
        /// Read by Output; it is true only after Save ran without a callback, and Cancel clears it
        /// again.
        /// </summary>
        private bool NeedSave { get; set; }

        public void Init(FilterSelectPeriodViewModelInputData data)
        {
            Title = data.Title;
            SpecialReactionOnSelect = data.SpecialReactionOnSelect;
            NeedSave = false;
            if (data.LastDate != null)
            {
                // FirstDate later than now is clamped to now only when the flag asks for it; a
                // null FirstDate falls back to 1 January 1940.
                var startDate = data.ConsiderTodayAsStartDateIfEarlier && data.FirstDate > DateTime.Now ? DateTime.Now : (data.FirstDate ?? new DateTime(1940, 1, 1));
                if(data.AddYearToLastDate)
                {
                    // The end year is one past the later of LastDate's year and the current year,
                    // keeping LastDate's month: LastDate in March of year Y, with Y at or after
                    // the current year, gives an end on the last day of March of Y+1.
                    var addedYear = data.LastDate.Value.Year >= DateTime.Now.Year ? data.LastDate.Value.Year + 1 : DateTime.Now.Year + 1;
                    var endDate = new DateTime(addedYear, data.LastDate.Value.Month, DateTime.DaysInMonth(addedYear, data.LastDate.Value.Month));
                    Months = GenerateMonths(startDate, endDate);
                }
                else
                {
                    Months = GenerateMonths(startDate, data.LastDate.Value);
                }
                   
            }
            else
            {
                // Without LastDate the range runs to January 2049, and FirstDate after now is
                // always clamped to now here.
                Months = GenerateMonths(data.FirstDate > DateTime.Now ? DateTime.Now : data.FirstDate ?? new DateTime(1940, 1, 1), new DateTime(2049, 1, 31));
            }
            YearLabel = DateTime.Now.Year.ToString();
            // A stored period is replayed through ChangePeriod so days get their positions: the
            // start tap opens the range and the end tap closes it, or swaps it if the end is
            // earlier. With only an end date, that date becomes a one-day start.
            if (data.Period?.StartDate != null || data.Period?.EndDate != null)
            {
                try
                {
                    if(data.Period.StartDate != null)
                        ChangePeriod(data.Period.StartDate.Value);

                    if (data.Period.EndDate != null)
                        ChangePeriod(data.Period.EndDate.Value);
                }
                catch(Exception)
                {
                    // If the replay throws, the incoming period is kept as it is, without day
                    // positions.
                    Period = data.Period;
                }
                
            }
        }

        /// <summary>
        /// Months are compared by the key year*12+month, so the day part is ignored: a start in
        /// mid-November of year Y and an end in February of Y+1 give four months, November to
        /// February.
        /// </summary>
        private List<CalendarMonth> GenerateMonths(DateTime startDate, DateTime endMonthYear)
        {
            var result = new List<CalendarMonth>();
            for (var currentDate = startDate; currentDate.Year * 12 + currentDate.Month <= endMonthYear.Year * 12 + endMonthYear.Month; currentDate = currentDate.AddMonths(1))
            {
                // The range start is passed as the minimum date, so every day before it is built
                // with its before-minimum flag set.
                var weeks = GenerateWeekDays(currentDate, startDate);
                var month = new CalendarMonth(currentDate, weeks);
                result.Add(month);
                if (currentDate == endMonthYear)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Lists the month's days, splits them into weeks by week number, then pads the first and
        /// last week with days of the neighbouring months so every week has seven days.
        /// </summary>
        private List<List<CalendarDay>> GenerateWeekDays(DateTime yearMonth, DateTime minDate)
        {
            var year = yearMonth.Year;
            var month = yearMonth.Month;

            var weeks = new List<List<CalendarDay>>();
            var days = new List<CalendarDay>();

            for (var i = 1; i <= DateTime.DaysInMonth(year, month); i++)
            {
                var day = new DateTime(year, month, i);
                days.Add(new CalendarDay(day, DayOwner.THIS_MONTH, day < minDate));
            }

            var weekIterations = new List<List<CalendarDay>>();

            // GroupBy keeps the order of first appearance, so the weeks stay in date order.
            foreach (var elements in days.GroupBy(calendarDay => GetWeekNumber(calendarDay.Date)).ToList())
                weekIterations.Add(elements.ToList());

            var firstWeek = weekIterations.FirstOrDefault() ?? new List<CalendarDay>();
            if (firstWeek.Count < 7)
            {
                var previousMonthDate = yearMonth.AddMonths(-1);
                var previousMonth = new List<CalendarDay>();
                var daysInPreviousMonth = DateTime.DaysInMonth(previousMonthDate.Year, previousMonthDate.Month);
                // A month starting on Wednesday has a five-day first week; day runs 1 then 0,
                // adding the previous month's last two days in ascending order.
                for (var day = 6 - firstWeek.Count; day >= 0; day--)
                {
                    var daysInPreviousMonthNorm = daysInPreviousMonth - day;
                    var tempDay = new DateTime(previousMonthDate.Year, previousMonthDate.Month, daysInPreviousMonthNorm);
                    previousMonth.Add(new CalendarDay(tempDay, DayOwner.PREVIOUS_MONTH, tempDay < minDate));
                }

                weekIterations[0] = previousMonth.Union(firstWeek).ToList();
            }

            var lastWeek = weekIterations.LastOrDefault() ?? new List<CalendarDay>();
            if (lastWeek.Count < 7)
            {
                var nextMonthDate = yearMonth.AddMonths(1);
                var nextMonth = new List<CalendarDay>();
                // A last week of three days gets days 1 to 4 of the next month appended.
                for (var day = 1; day <= 7 - lastWeek.Count; day++)
                {
                    var tempDay = new DateTime(nextMonthDate.Year, nextMonthDate.Month, day);
                    nextMonth.Add(new CalendarDay(tempDay, DayOwner.NEXT_MONTH, tempDay < minDate));
                }
                weekIterations[weekIterations.Count - 1] = lastWeek.Union(nextMonth).ToList();
            }

            foreach (var weekIteration in weekIterations)
            {
                weeks.Add(weekIteration);
            }
            return weeks;
        }

        /// <summary>
        /// A lone start date is turned into a one-day period before the result is returned; this
        /// changes Period itself.
        /// </summary>
        public object Output()
        {
            if (Period?.EndDate == null)
            {
                if (Period?.StartDate != null)
                    Period.EndDate = Period.StartDate;
            }

            return new MobilePeriodResult { NeedSave = NeedSave, Period = Period };
        }

        /// <summary>
        /// With no start, the date opens a new period. With a start but no end, an earlier date
        /// becomes the start and the old start becomes the end, while any other date becomes the
        /// end. With both ends set, the date restarts the selection. Example: tapping the 10th,
        /// then the 5th, gives 5–10; a third tap on the 20th opens a new period at the 20th.
        /// </summary>
        public void ChangePeriod(DateTime date)
        {
            if (Period?.StartDate != null)
            {
                if (date < Period.StartDate && Period.EndDate == null)
                {
                    Period.EndDate = Period.StartDate;
                    Period.StartDate = date;
                }
                else if (Period.EndDate != null)
                {
                    Period = new MobileNullablePeriod(date);
                }
                else
                {
                    Period.EndDate = date;
                }
            }
            else
            {
                Period = new MobileNullablePeriod(date);
            }
            SetDayLocation();
            // A copy is stored because Period is changed in place by later taps; SetDayLocation
            // uses it to clear the previous highlight.
            oldPeriod = new MobileNullablePeriod(Period.StartDate, Period.EndDate);
        }

        private MobileNullablePeriod oldPeriod;
        /// <summary>
        /// Gathers the months covered by the current and previous selection and recomputes the
        /// position of every day in them; a month listed twice just gets the same positions again.
        /// </summary>
        private void SetDayLocation()
        {
            var months = new List<CalendarMonth>();

            if (Period?.StartDate != null && Period?.EndDate == null)
            {
                months.AddRange(Months.Where(x => x.Month == Period.StartDate.Value.Month && x.Year == Period.StartDate.Value.Year).ToList());
            }
            else if (Period?.StartDate != null && Period.EndDate != null)
            {
                // A month is taken when its last day is on or after the start and its first day is
                // on or before the end.
                months.AddRange(Months.Where(x => new DateTime(x.Year, x.Month, DateTime.DaysInMonth(x.Year, x.Month)) >= Period.StartDate.Value &&
                                                   new DateTime(x.Year, x.Month, 1) <= Period.EndDate.Value).ToList());
            }

            if (oldPeriod?.StartDate != null && oldPeriod.EndDate == null)
            {
                months.AddRange(Months.Where(x => x.Month == oldPeriod.StartDate.Value.Month && x.Year == oldPeriod.StartDate.Value.Year).ToList());
            }
            else if (oldPeriod?.StartDate != null && oldPeriod.EndDate != null)
            {
                months.AddRange(Months.Where(x => new DateTime(x.Year, x.Month, DateTime.DaysInMonth(x.Year, x.Month)) >= oldPeriod.StartDate.Value ||
                                                  new DateTime(x.Year, x.Month, 1) <= oldPeriod.EndDate.Value).ToList());
            }

            foreach (var calendarMonth in months)
            {
                var days = calendarMonth.GetAllDays();
                foreach (var day in days)
                {
                    // Only the month's own days get range positions; padding days can only be
                    // EMPTY or NONE.
                    if (CalendarHelper.IsThisMonth(day))
                    {
                        // Single is tested before start, between and end, so a one-day period is
                        // marked SINGLE.
                        if (CalendarHelper.IsSingleSelected(day, Period))
                            day.Position = DayPosition.SINGLE;
                        else if (CalendarHelper.IsStart(day, Period))
                            day.Position = DayPosition.START;
                        else if (CalendarHelper.IsBetween(day, Period))
                            day.Position = DayPosition.BETWEEN;
                        else if (CalendarHelper.IsEnd(day, Period))
                            day.Position = DayPosition.END;
                        else
                            day.Position = DayPosition.NONE;
                    }
                    else
                    {
                        if (CalendarHelper.IsEmptyAndBetweenMonths(day, Period))
                            day.Position = DayPosition.EMPTY;
                        else
                            day.Position = DayPosition.NONE;
                    }
                }
            }
        }

        /// <summary>
        /// With a callback, a lone start becomes a one-day range, and null is passed when no date
        /// was picked; without one, the result is flagged for saving and the modal is dismissed.
        /// </summary>
        public IActionResult Save()
        {
            if (SpecialReactionOnSelect != null)
            {
                if (Period?.EndDate == null)
                {
                    if (Period?.StartDate != null)
                        Period.EndDate = Period.StartDate;
                }
                if (Period?.StartDate != null && Period?.EndDate != null)
                {
                    return SpecialReactionOnSelect(new MobilePeriod
                    {
                        StartDate = Period.StartDate.Value,
                        EndDate = Period.EndDate.Value,
                    });
                }

                return SpecialReactionOnSelect(null);
            }
            NeedSave = true;
            return new DismissModalActionResult();
        }

        public IActionResult Cancel()
        {
            NeedSave = false;
            return new DismissModalActionResult();
        }

        internal static int GetWeekNumber(DateTime date)
        {
            // Weeks start on Monday and the first week of the year is the first with at least four
            // days, taken from the current culture's calendar.
            return System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

    }
}
