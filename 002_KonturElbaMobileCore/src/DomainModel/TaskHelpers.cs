/*
 * Extension helpers for reporting tasks. TaskIsAvailable decides whether a task still needs
 * action. GetTaskButtonView combines that result with the task's reporting mode and the turned-on
 * features to choose a button title, and FormatDeliveringPeriod builds the Russian text for the
 * delivery period.
 */
using System;
using System.Globalization;
using System.Linq;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    public static class TaskHelpers
    {
        /// <summary>
        /// Returns everything after the first '?', or null when the URL is not filled or has no
        /// '?'. For "a?b=1" it gives "b=1", and for "a?" it gives an empty string.
        /// </summary>
        public static string GetQueryString(this string url)
        {
            if (url.IsNotFilled())
            {
                return null;
            }
            var i = url.IndexOf('?');

            if (i == -1)
            {
                return null;
            }

            return url.Substring(i + 1);
        }


        /// <summary>
        /// ShowButton is derived from the title, so an empty title always means a hidden button.
        /// Instances come only from the two factory methods.
        /// </summary>
        public class TaskButtonView
        {
            public bool ShowButton { get; }
            public string ButtonTitle { get; }

            private TaskButtonView(string buttonTitle = "")
            {
                ShowButton = buttonTitle.IsFilled();
                ButtonTitle = buttonTitle;
            }

            public static TaskButtonView CreateEmptyButton()
            {
                return new TaskButtonView();
            }

            public static TaskButtonView CreateButton(string buttonTitle)
            {
                return new TaskButtonView(buttonTitle);
            }
        }

        public static TaskButtonView GetTaskButtonView(this ReportingTask reportingTask, MobileToggledFeature[] turnedOnFeatures)
        {
            if (false == TaskIsAvailable(reportingTask))
            {
                return TaskButtonView.CreateEmptyButton();
            }

            // Reporting and Payment get a titled button only when the matching feature, BuhReports
            // or Payments, is in the list, and a null list counts as empty. When the feature is
            // missing, the case breaks out and the empty button after the switch is returned.
            switch (reportingTask.ReportingMode)
            {
                case MobileTaskReportingMode.Manual:
                    return TaskButtonView.CreateEmptyButton();
                case MobileTaskReportingMode.Reporting:
                    if (turnedOnFeatures.EmptyIfNull().Contains(MobileToggledFeature.BuhReports))
                    {
                        return TaskButtonView.CreateButton("Сдать отчёт");
                    }
                    break;
                case MobileTaskReportingMode.Payment:
                    if (turnedOnFeatures.EmptyIfNull().Contains(MobileToggledFeature.Payments))
                    {
                        return TaskButtonView.CreateButton("Заплатить взносы");
                    }
                    break;
                default:
                    return TaskButtonView.CreateEmptyButton();
            }

            return TaskButtonView.CreateEmptyButton();
        }

        /// <summary>
        /// A task is available when it is not completed, not in the future, and has either no
        /// report status yet or status Accepted. Any other report status makes it unavailable.
        /// </summary>
        public static bool TaskIsAvailable(this ReportingTask reportingTask)
        {
            return reportingTask.Completed == false && 
                   reportingTask.Future == false &&
                   (reportingTask.ReportStatus == null || reportingTask.ReportStatus == MobileSentReportStatus.Accepted);
        }

        public static string FormatDeliveringPeriod(this ReportingTask reportingTask)
        {
            var period = reportingTask.DeliveryPeriod;

            string startDateString;

            // The start date is shortened as far as the end date allows. It includes the year when
            // the years differ, the day and month when only the months differ, and the day alone
            // when both match. For example, the 3rd and 20th of one month give a start of "3".
            if (period.StartDate.Year != period.EndDate.Year)
            {
                startDateString = GetDateWithYear(period.StartDate);
            }
            else if (period.StartDate.Month != period.EndDate.Month)
            {
                startDateString = GetDateWithoutYear(period.StartDate);
            }
            else
            {
                startDateString = period.StartDate.Day.ToString(CultureInfo.InvariantCulture);
            }

            string endDateString;

            // The end year is left out only when both dates fall in the current year. Expired
            // tasks show only the end date.
            if (period.StartDate.Year == period.EndDate.Year && period.EndDate.Year == DateTimeHelpers.Now.Year)
            {
                endDateString = GetDateWithoutYear(period.EndDate);
            }
            else
            {
                endDateString = GetDateWithYear(period.EndDate);
            }

            return reportingTask.Expired
                ? "Просрочено с " + endDateString
                : "с " + startDateString + " по " + endDateString;
        }

        private static string GetDateWithYear(DateTime date)
        {
            return $"{date.Day} {DateTimeHelpers.MonthNameGenetive[date.Month - 1]} {date.Year}";
        }

        private static string GetDateWithoutYear(DateTime date)
        {
            return $"{date.Day} {DateTimeHelpers.MonthNameGenetive[date.Month - 1]}";
        }
    }
}
