/*
 * Formats dates and periods as Russian text, turns periods into strings and back, and holds a few
 * small services used alongside them. The DateTimeHelpers methods share the month-name arrays and
 * the shifted clock Now. The period formatters fill a missing end from Now and fall back to a full
 * day-month-year form when a shorter form does not fit. In DeadlineService, the methods that take
 * a document date start from whichever is later, that date or today, and count days on a work
 * calendar using an injected clock. DictionaryExtensions read typed values from string
 * dictionaries and build query strings, and DebugModeDetector sets a flag once from the current
 * profile.
 */
using System;
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Helpers
{
	public static class DateTimeHelpers
	{
		/// <summary>
		/// UTC moved forward by three hours, whatever the device's time zone is; Today and the year
		/// checks in several formatters below depend on it.
		/// </summary>
		public static DateTime Now
		{
			get { return DateTime.UtcNow.AddHours(3); }
		}

		public static DateTime Today
		{
			get { return Now.Date; }
		}

		/// <summary>
		/// Each array has twelve entries, January first, and every lookup below uses Month - 1 as
		/// the index. The three arrays hold short genitive, full genitive and nominative month
		/// names.
		/// </summary>
		public static readonly string[] MonthNameGenetiveShort =
			{
				"янв.", "февр.", "марта",
				"апр.", "мая", "июня",
				"июля", "авг.", "сент.",
				"окт.", "ноя.", "дек."
			};

		public static readonly string[] MonthNameGenetive =
			{
				"января", "февраля", "марта",
				"апреля", "мая", "июня",
				"июля", "августа", "сентября",
				"октября", "ноября", "декабря"
			};

		public static readonly string[] MonthName =
			{
				"январь", "февраль", "март",
				"апрель", "май", "июнь",
				"июль", "август", "сентябрь",
				"октябрь", "ноябрь", "декабрь"
			};

		/// <summary>
		/// Gives "За сегодня" when both ends fall on today, the capitalized month name for a whole
		/// calendar month of the current year, and otherwise "с dd.MM.yyyy по dd.MM.yyyy".
		/// </summary>
		public static string GetDDMMYYYY(this MobileNullablePeriod period)
		{
			var newPeriod = period.Clone();

			if (newPeriod.StartDate != null && newPeriod.EndDate != null)
			{
				var start = newPeriod.StartDate.Value;
				var end = newPeriod.EndDate.Value;

				if (start.Date == Today && end.Date == Today)
				{
					return "За сегодня";
				}

				// end.AddDays(1).Day == 1 holds only when end is the month's last day, whatever
				// its time. So a period from the 1st to the 31st of March in the current year
				// gives "Март", while one ending on the 30th falls through to the "с … по …" form.
				if (start.Day == 1 && start.Month == end.Month)
					if (end.AddDays(1).Day == 1 && start.Year == end.Year)
					{
						if (start.Year == Now.Year)
						{
							return MonthName[start.Month - 1].Capitalize();
						}
					}
			}

			// A missing end, or one that matched no shortcut above, is filled with Now so that
			// both sides of the range always print.
			if (newPeriod.StartDate == null)
				newPeriod.StartDate = Now;
			if (newPeriod.EndDate == null)
				newPeriod.EndDate = Now;

			return "с " + newPeriod.StartDate.GetDDMMYYYY() + " по " + newPeriod.EndDate.GetDDMMYYYY();
		}

		/// <summary>
		/// Chooses the shortest Russian phrase the two dates allow. Different years, or any year
		/// other than the device's current year, print both full dates. Different months of the
		/// current year give "5 марта — 7 апреля". The same month gives "5 — 7 марта".
		/// </summary>
		public static string GetSpellingPeriod(this MobilePeriod period)
		{
			var newPeriod = period.Clone();
			var startDate = newPeriod.StartDate;
			var endDate = newPeriod.EndDate;
			var isCurrentYear = DateTime.Today.Year == startDate.Year && DateTime.Today.Year == endDate.Year;
			if (startDate.Year != endDate.Year || !isCurrentYear)
			{
				return
					string.Format("{0} {1} {2} — ", newPeriod.StartDate.Day, MonthNameGenetive[newPeriod.StartDate.Month - 1],
						newPeriod.StartDate.Year)
					+ string.Format("{0} {1} {2}", newPeriod.EndDate.Day, MonthNameGenetive[newPeriod.EndDate.Month - 1], newPeriod.EndDate.Year);
			}

			// After the check above, both dates are in the current year, so from here on only the
			// month comparison picks the format.
			if (startDate.Month != endDate.Month)
			{
				return isCurrentYear
					? string.Format("{0} {1} — {2} {3}",
						startDate.Day, MonthNameGenetive[startDate.Month - 1],
						endDate.Day, MonthNameGenetive[endDate.Month - 1])
					: string.Format("{0} {1} — {2} {3} {4}",
						startDate.Day, MonthNameGenetive[startDate.Month - 1],
						endDate.Day, MonthNameGenetive[endDate.Month - 1], startDate.Year);
			}

			return isCurrentYear
					? string.Format("{0} — {1} {2}", startDate.Day, endDate.Day, MonthNameGenetive[startDate.Month - 1])
					: string.Format("{0} — {1} {2} {3}", startDate.Day, endDate.Day, MonthNameGenetive[startDate.Month - 1],
						startDate.Year);
		}

		/// <summary>
		/// Like GetSpellingPeriod, but it accepts missing ends. Two dates on the same day give a
		/// single date, and a start with no end also gives a single date. The year is added only
		/// when it is not the current year.
		/// </summary>
		public static string GetShortSpellingPeriod(this MobileNullablePeriod period)
		{
			var newPeriod = period.Clone();
			if (newPeriod.StartDate != null && newPeriod.EndDate != null)
			{
				var start = newPeriod.StartDate.Value;
				var end = newPeriod.EndDate.Value;
				if (start.Year == end.Year)
				{
					var isCurrentYear = DateTime.Today.Year == start.Year;
					if (start.Day == end.Day && start.Month == end.Month)
					{
						return isCurrentYear
								? string.Format("{0} {1}", start.Day, MonthNameGenetive[start.Month - 1])
								: string.Format("{0} {1} {2}", start.Day, MonthNameGenetive[start.Month - 1], start.Year);
					}

					// Same year but different months gives both day-month pairs. The same month
					// gives "start — end month", with a trailing year only outside the current
					// year.
					if (start.Month != end.Month)
						return !isCurrentYear
								? string.Format("{0} {1} — {2} {3} {4}", start.Day, MonthNameGenetive[start.Month - 1], end.Day, MonthNameGenetive[end.Month - 1], start.Year)
								: string.Format("{0} {1} — {2} {3}", start.Day, MonthNameGenetive[start.Month - 1], end.Day, MonthNameGenetive[end.Month - 1]);
					return !isCurrentYear
							? string.Format("{0} — {1} {2} {3}", start.Day, end.Day, MonthNameGenetive[start.Month - 1], start.Year)
							: string.Format("{0} — {1} {2}", start.Day, end.Day, MonthNameGenetive[start.Month - 1]);
				}
			}

			// Only a start is present, so it is shown as a single date. Its year is checked
			// against the shifted Now, not DateTime.Today.
			if (newPeriod.EndDate == null && newPeriod.StartDate != null)
			{
				if (newPeriod.StartDate.Value.Year != Now.Year)
				{
					return string.Format("{0} {1} {2}", newPeriod.StartDate.Value.Day, MonthNameGenetive[newPeriod.StartDate.Value.Month - 1],
							newPeriod.StartDate.Value.Year);
				}
				
				return string.Format("{0} {1}", newPeriod.StartDate.Value.Day, MonthNameGenetive[newPeriod.StartDate.Value.Month - 1]);
			}

			// What reaches this point is two dates in different years, or a missing start. Missing
			// ends become Now and both dates print in full.
			if(newPeriod.StartDate == null)
				newPeriod.StartDate = Now;
			if (newPeriod.EndDate == null)
				newPeriod.EndDate = Now;

			

			return string.Format("{0} {1} {2} — ",
					newPeriod.StartDate.Value.Day, MonthNameGenetive[newPeriod.StartDate.Value.Month - 1],
					newPeriod.StartDate.Value.Year)
				+ string.Format("{0} {1} {2}", newPeriod.EndDate.Value.Day, MonthNameGenetive[newPeriod.EndDate.Value.Month - 1], newPeriod.EndDate.Value.Year);
		}

		/// <summary>
		/// Конвертация периода из представления типа DateTime в строковое представление (string) где в начале указывается дата начала периода, а потом ^ и затем указывается
		/// дата конца периода.
		/// </summary>
		/// <param name="period">Период дат</param>
		/// <returns>Строчное представление</returns>
		public static string PeriodToString(this MobileNullablePeriod period)
		{
			// A missing date inside the period prints as nothing, so the separator may be the
			// first or last character, and StringToPeriod reads such an empty side back as null. A
			// null period gives an empty string.
			if (period != null)
				return period.StartDate.ToString() + '^' + period.EndDate.ToString();
			return "";
		}

		/// <summary>
		/// Конвертация строчного представления периода в DateTime представление.
		/// </summary>
		/// <param name="period">Строчное представление периода</param>
		/// <returns>Период дат</returns>
		public static MobileNullablePeriod StringToPeriod(this string period)
		{
			// A null, empty or otherwise unfilled string gives a null period instead of a period
			// with two missing dates.
			if (StringHelpers.IsNotFilled(period))
				return null;

			// A string without '^' makes index 1 throw, and DateTime.Parse throws on an
			// unparsable part; an empty part gives a missing date.
			var start = period.Split('^')[0].TrimSafe();
			var end = period.Split('^')[1].TrimSafe();
			// Both PeriodToString and DateTime.Parse here use the current culture, so a stored
			// string parses back correctly only under the culture that wrote it.
			return new MobileNullablePeriod
			{
				StartDate = StringHelpers.IsNotFilled(start) ? (DateTime?) null : DateTime.Parse(start),
				EndDate = StringHelpers.IsNotFilled(end) ? (DateTime?) null : DateTime.Parse(end),
			};
		}

		public static string GetMonthName(this DateTime date)
		{
			return MonthName[(date.Month - 1)];
		}

		public static string GetMonthNameGenetive(this DateTime date)
		{
			return MonthNameGenetive[(date.Month - 1)];
		}

		public static string GetMonthNameGenetiveShort(this DateTime date)
		{
			return MonthNameGenetiveShort[(date.Month - 1)];
		}

		public static string FormatDayMonthYear(this DateTime dateTime)
		{
			return FormatDayMonthYear((DateTime?) dateTime);
		}

		public static string FormatMonthYear(this DateTime dateTime)
		{
			return string.Format("{1} {0:yyyy}", dateTime, MonthName[(dateTime.Month - 1)].Capitalize());
		}

		public static string FormatMonthYear(this DateTime? dateTime)
		{
			return dateTime.HasValue ? dateTime.Value.FormatMonthYear() : "";
		}

		/// <summary>
		/// %d is the single day specifier, so there is no leading zero. The month is nominative,
		/// unlike the Genitive variants below, which use the same pattern with MonthNameGenetive.
		/// </summary>
		public static string FormatDayMonthYear(this DateTime? dateTime)
		{
			return dateTime.HasValue ? string.Format("{0:%d} {1} {0:yyyy}", dateTime, MonthName[(dateTime.Value.Month - 1)]) : "";
		}

		public static string FormatDayMonthGenitiveYear(this DateTime? dateTime)
		{
			return dateTime.HasValue
			? string.Format("{0:%d} {1} {0:yyyy}", dateTime, MonthNameGenetive[(dateTime.Value.Month - 1)])
			: "";
		}

		public static string FormatDayMonthGenitive(this DateTime? dateTime)
		{
			return dateTime.HasValue
			? string.Format("{0:%d} {1}", dateTime, MonthNameGenetive[(dateTime.Value.Month - 1)])
			: "";
		}

		/// <summary>
		/// The year is omitted only when the date falls in the current year. That year comes from
		/// dateTimeService when one is given, and from the device clock otherwise.
		/// </summary>
		public static string FormatDayMonthGenitiveForOnlyCurrentYear(this DateTime? dateTime, bool showYearWord = false, IDateTimeService dateTimeService = null)
		{
			if (dateTime.HasValue)
			{
				var nowYear = (dateTimeService == null ? DateTime.Now : dateTimeService.GetNow()).Year;
				if (nowYear == dateTime?.Year)
					return string.Format("{0:%d} {1}", dateTime, MonthNameGenetive[dateTime.Value.Month - 1]);

				return string.Format("{0:%d} {1} {0:yyyy}", dateTime, MonthNameGenetive[dateTime.Value.Month - 1]);
			}

			return "";
		}
		
		public static string FormatDayMonthGenitiveForOnlyCurrentYear(this DateTime dateTime, bool showYearWord = false, IDateTimeService dateTimeService = null)
		{
			return FormatDayMonthGenitiveForOnlyCurrentYear((DateTime?) dateTime, showYearWord, dateTimeService);
		}

		public static string FormatDayMonthGenitive(this DateTime dateTime)
		{
			return FormatDayMonthGenitive((DateTime?) dateTime);
		}

		public static string FormatDayMonthGenitiveYear(this DateTime dateTime)
		{
			return FormatDayMonthGenitiveYear((DateTime?) dateTime);
		}

		/// <summary>
		/// Returns null for a missing date, where GetDMMMMYYYY gives an empty string.
		/// </summary>
		public static string GetDDMMYYYY(this DateTime? dateTime)
		{
			if (dateTime == null)
			{
				return null;
			}

			// Инфа и {0:dd.MM.yyyy} вплоть до прошлой версии в зависимости от региональных настроек давало в качестве разделителя дат
			// различные символы: - или . Имено поэтому сделал такую мудреную реализованию для получения даты с символом разделителем .
			return String.Format(CoreHelpers.russianCulture, "{0:dd.MM.yyyy}", dateTime);
		}

		public static string GetDMMMMYYYY(this DateTime? dateTime)
		{
			// A null input gives an empty string, not null.
			return String.Format(CoreHelpers.russianCulture, "{0:d MMMM yyyy}", dateTime);
		}

		public static string GetDDMMYYYY(this DateTime dateTime)
		{
			return GetDDMMYYYY((DateTime?) dateTime);
		}

		public static string GetDMMMMYYYY(this DateTime dateTime)
		{
			return GetDMMMMYYYY((DateTime?) dateTime);
		}

		/// <summary>
		/// Builds "N days N hours N minutes" from the span's whole days, hours and minutes,
		/// choosing each word form through StringHelpers.Plural. Seconds are ignored.
		/// </summary>
		private static string FormatGenitive(this TimeSpan diff)
		{
			var dayString = StringHelpers.Plural(diff.Days, "день", "дня", "дней");
			var hoursString = StringHelpers.Plural(diff.Hours, "час", "часа", "часов");
			var minutesString = StringHelpers.Plural(diff.Minutes, "минуту", "минуты", "минут");
			var res = "";

			// A span under one minute would otherwise give an empty string, so it gets its own
			// phrase.
			if (diff.Days == 0 && diff.Hours == 0 && diff.Minutes == 0)
				return "меньше минуты";

			if (diff.Days > 0)
				res += string.Format("{0} {1}", diff.Days, dayString);

			if (diff.Hours > 0)
				res += string.Format(" {0} {1}", diff.Hours, hoursString);

			if (diff.Minutes > 0)
				res += string.Format(" {0} {1}", diff.Minutes, minutesString);

			// The hour and minute parts start with a space so they join onto the day part; Trim
			// removes the leading space when there are no days, e.g. 2 h 5 min.
			return res.Trim();
		}

		public static string FormatAsDateAndMonth(this DateTime dateTime)
		{
			return String.Format(CoreHelpers.russianCulture, "{0:d MMMM}", dateTime);
		}

		public static string FormatAsDateAndMonthAndOptionalYear(this DateTime? dateTime, bool fullDateFormat = false)
		{
			if (!dateTime.HasValue)
			{
				return "";
			}

			return FormatAsDateAndMonthAndOptionalYear(dateTime.Value, fullDateFormat);
		}

		public static string FormatAsDateAndMonthAndOptionalYearLong(this DateTime? dateTime, bool fullDateFormat = false)
		{
			if (!dateTime.HasValue)
			{
				return "";
			}

			return FormatAsDateAndMonthAndOptionalYearLong(dateTime.Value, fullDateFormat);
		}

		public static string FormatAsDateAndMonthAndOptionalYearLong(this DateTime dateTime, bool fullDateFormat = false)
		{
			// Year is decided against the shifted Now. A date in another year, or fullDateFormat,
			// gives "d MMMM yyyy"; otherwise only day and month.
			var now = Now;
			if (dateTime.Year != now.Year || fullDateFormat)
			{
				return FormatAsDateAndMonthAndYear(dateTime);
			}

			return FormatAsDateAndMonth(dateTime);
		}

		/// <summary>
		/// Same rule as the Long version, but the year form here is the numeric dd.MM.yyyy.
		/// </summary>
		public static string FormatAsDateAndMonthAndOptionalYear(this DateTime dateTime, bool fullDateFormat = false)
		{
			var now = Now;
			if (dateTime.Year != now.Year || fullDateFormat)
			{
				return dateTime.GetDDMMYYYY();
			}

			return FormatAsDateAndMonth(dateTime);
		}

		/// <summary>
		/// ToLocalTime uses the device zone and treats an Unspecified Kind as UTC. The year is
		/// compared with the device's DateTime.Now rather than the shifted Now.
		/// </summary>
		public static string FormatUtcAsDateAndMonthAndOptionalYear(this DateTime utcDateTime, bool fullDateFormat = false)
		{
			DateTime now = DateTime.Now;
			var dateTimeLocal = utcDateTime.ToLocalTime();

			if (dateTimeLocal.Year != now.Year || fullDateFormat)
			{
				return dateTimeLocal.GetDDMMYYYY();
			}

			return FormatAsDateAndMonth(dateTimeLocal);
		}
		
		/// <summary>
		/// The current year comes from dateTimeService. A date outside it, or fullDateFormat, gives
		/// "d MMMM yyyy".
		/// </summary>
		public static string FormatUtcAsDateAndMonthAndOptionalYearLongVersion(this DateTime utcDateTime, IDateTimeService dateTimeService, bool fullDateFormat = false)
		{
			DateTime now = dateTimeService.GetNow();
			var dateTimeLocal = utcDateTime.ToLocalTime();

			if (dateTimeLocal.Year != now.Year || fullDateFormat)
			{
				return dateTimeLocal.FormatAsDateAndMonthAndYear();
			}

			return FormatAsDateAndMonth(dateTimeLocal);
		}

		/// <summary>
		/// A missing date gives defaultResult, or an empty string when that is null.
		/// </summary>
		public static string FormatAsDateAndMonthAndYearShort(this DateTime? dateTime, string defaultResult = null)
		{
			return dateTime.HasValue
				? dateTime.Value.GetDDMMYYYY()
				: (defaultResult ?? "");
		}

		public static string FormatAsDateAndMonthAndYear(this DateTime dateTime)
		{
			return String.Format(CoreHelpers.russianCulture, "{0:d MMMM yyyy}", dateTime);
		}

		public static string FormatAsDateAndMonthAndYear(this DateTime? dateTime)
		{
			return dateTime.HasValue ? FormatAsDateAndMonthAndYear(dateTime.Value) : "";
		}

		private static string FormatAsDateAndMonthAndYearShort(this DateTime dateTime)
		{
			return String.Format(CoreHelpers.russianCulture, "{0:dd.MM.yyyy}", dateTime);
		}

		/// <summary>
		/// now is passed in rather than read here, so callers pick the clock and can test with a
		/// fixed one.
		/// </summary>
		public static string FormatDateTime(this DateTime dateTime, DateTime now, DateFormat dateFormat)
		{
			switch (dateFormat)
			{
				case DateFormat.ActualTime:
					// On the same calendar day the time distance is always positive, whichever of
					// the two is later: 10:00 against 12:30 gives a 2 h 30 min span. Other days
					// show the date with the year added only when it is not the current one.
					if (dateTime.Date == now.Date)
						if (now.TimeOfDay >= dateTime.TimeOfDay)
							return (now.TimeOfDay - dateTime.TimeOfDay).FormatGenitive();
						else
							return (dateTime.TimeOfDay - now.TimeOfDay).FormatGenitive();
					else
						return dateTime.FormatAsDateAndMonthAndOptionalYear();
				case DateFormat.Actual:
					// Compares the calendar days, so "сегодня" appears for any time on today.
					if (dateTime.Date == now.Date)
						return "сегодня";
					else
						return dateTime.FormatAsDateAndMonthAndOptionalYear();
				case DateFormat.Long:
				case DateFormat.DateMonthYear:
					return dateTime.FormatAsDateAndMonthAndYear();
				// Every other format value, named or not, gives dd.MM.yyyy.
				default:
					return dateTime.FormatAsDateAndMonthAndYearShort();
			}
		}

		/// <summary>
		/// Start and end are midnight on the month's first and last day of the current shifted
		/// year. A month outside 1–12 makes DaysInMonth throw.
		/// </summary>
		public static MobileNullablePeriod GetMonthPeriod(int month)
		{
			var start = DateTime.Parse(string.Format("{0}-{1}-01", Now.Year, month));
			var end = DateTime.Parse(string.Format("{0}-{1}-{2}", Now.Year, month, DateTime.DaysInMonth(Now.Year, month)));
			return new MobileNullablePeriod(start, end);
		}
	}
	
	/// <summary>
	/// Turns document dates and day counts into deadlines using the work calendar's AddDays and
	/// WorkdaysCount, and reads today from dateTimeService.
	/// </summary>
	public class DeadlineService
	{
		private readonly Xamarin.DataContracts.CrossplatformWorkCalendar.CrossplatformWorkCalendarService crossplatformWorkCalendarService;
		private readonly IDateTimeService dateTimeService;

		public DeadlineService(Xamarin.DataContracts.CrossplatformWorkCalendar.CrossplatformWorkCalendarService crossplatformWorkCalendarService,
			IDateTimeService dateTimeService)
		{
			this.crossplatformWorkCalendarService = crossplatformWorkCalendarService;
			this.dateTimeService = dateTimeService;
		}

		public string GetDeadlineText(DateTime? documentDate, decimal? days, DeadlineMode mode = DeadlineMode.Notforce)
		{
			// Null or zero days means the deadline is the base date itself. Otherwise days is
			// truncated to int (2.7 becomes 2) and added through the work calendar.
			if(days == null || days == decimal.Zero)
				return GetDeadlineText(GetMaxDateBetweenSelectedToday(documentDate), mode);
			return GetDeadlineText(crossplatformWorkCalendarService.AddDays(GetMaxDateBetweenSelectedToday(documentDate),(int)days), mode);
		}
		
		public string GetDeadlineText(DateTime? date, DeadlineMode mode = DeadlineMode.Notforce)
		{
			if (date == null)
				return null;

			switch (mode)
			{
				case DeadlineMode.ForceYear:
					return "до " + date.FormatAsDateAndMonthAndYear();
				case DeadlineMode.ForceWithoutYear:
					return "до " + date.Value.FormatAsDateAndMonth();
				default:
					// The default mode treats the date as UTC and converts it to local time before
					// deciding whether to show the year.
					return "до " + date.Value.FormatUtcAsDateAndMonthAndOptionalYearLongVersion(dateTimeService);
			}
		}

		/// <summary>
		/// A null deadline never counts as expired, because a lifted comparison with null is false.
		/// A deadline dated today is not expired either; only earlier days are.
		/// </summary>
		public bool IsExpired(DateTime? deadline)
		{
			return deadline < dateTimeService.GetLocalToday();
		}

		/// <summary>
		/// The counted period starts the day after the base date, so the base day itself is never
		/// counted. A document with no deadline gives null.
		/// </summary>
		public int? GetDeadlineDays(Core.DomainModel.Documents.Document document)
		{
			return document.Deadline == null ? null : 
				 (int?)crossplatformWorkCalendarService.WorkdaysCount(new Xamarin.DataContracts.CrossplatformCommonTypes.CrossplatformPeriod(GetMaxDateBetweenSelectedToday(document.Date).AddDays(1), document.Deadline.Value.Date));
		}

		public DateTime SetDate(DateTime? documentDate , int days)
		{
			return days == 0
				? GetMaxDateBetweenSelectedToday(documentDate)
				: crossplatformWorkCalendarService.AddDays(GetMaxDateBetweenSelectedToday(documentDate), days);
		}

		/// <summary>
		/// Today comes from dateTimeService.GetLocalToday. A past or missing date gives today, so a
		/// deadline is never counted from the past.
		/// </summary>
		private DateTime GetMaxDateBetweenSelectedToday(DateTime? dateTime)
		{
			var today = dateTimeService.GetLocalToday();
			if(dateTime == null)
				return today;
			return dateTime > today ? dateTime.Value : today;
		}
		
	}

	/// <summary>
	/// IsDebug is set once at construction: any profile other than the production one counts as
	/// debug.
	/// </summary>
	public class DebugModeDetector
	{
		public bool IsDebug { get; }

		public DebugModeDetector(Configuration.Infrastructure.Profile.CurrentProfile profile)
		{
			IsDebug = !profile.Is<Configuration.Infrastructure.Profile.ProductionProfile>();
		}
	}

	public static class DictionaryExtensions
	{
		/// <summary>
		/// A missing key gives default(TValue), which cannot be told apart from a stored default
		/// value.
		/// </summary>
		public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> settings, TKey parameterName)
		{
			TValue value;
			return !settings.TryGetValue(parameterName, out value) ? default(TValue) : value;
		}

		public static int? GetIntOrNull(this IDictionary<string, string> settings, string parameterName)
		{
			int value;
			string valueSt;
			// Null is returned both for a missing key and for text int.TryParse rejects.
			if (settings.TryGetValue(parameterName, out valueSt) && int.TryParse(valueSt, out value))
				return value;
			return null;
		}

		public static bool? GetBoolOrNull(this IDictionary<string, string> settings, string parameterName)
		{
			bool value;
			string valueSt;
			// bool.TryParse ignores case ("True", "false") and rejects other text such as "1",
			// giving null.
			if (settings.TryGetValue(parameterName, out valueSt) && bool.TryParse(valueSt, out value))
				return value;
			return null;
		}

		/// <summary>
		/// A missing key and a stored null both give null.
		/// </summary>
		public static string GetStringOfNull(this IDictionary<string, string> settings, string parameterName)
		{
			string tmpUrl;
			if (!settings.TryGetValue(parameterName, out tmpUrl))
				return null;
			return tmpUrl;
		}

		/// <summary>
		/// Throws InvalidOperationException naming the key when it is missing or its value is null.
		/// </summary>
		public static string GetString(this IDictionary<string, string> settings, string parameterName)
		{
			var value = settings.GetStringOfNull(parameterName);
			if (value == null)
				throw new InvalidOperationException("parameter [" + parameterName + "] not found");
			return value;
		}

		public static string ToQueryString(this IDictionary<string, string> dictionary)
		{
			return Serialize(dictionary, '&');
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		static string Serialize(IDictionary<string, string> parameters, char delimiter)
		{
			if (parameters == null)
				return "";

			var builder = new System.Text.StringBuilder();
			var first = true;
			foreach (var key in parameters.Keys)
			{
				var value = parameters[key];
				// A null value drops the whole pair rather than writing "key=".
				if (value == null)
					continue;
				// The flag puts a delimiter only between written pairs, so {a:"1", b:null, c:"2"}
				// gives "a=1&c=2", with no leading or doubled '&'.
				if (first)
					first = false;
				else
					builder.Append(delimiter);
				builder.Append(Escape.Url(key)).Append('=').Append(Escape.Url(value));
			}
			return builder.ToString();
		}

	}
}
