// Stand-in for Java.Util.Calendar, CalendarField and Locale (Mono.Android): the current date and time in a locale.
using System;

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		public Locale(string language)
		{
			Language = (language ?? "").ToLowerInvariant();
		}

		public string Language { get; }

		public override string ToString()
		{
			return Language;
		}
	}

	public class Calendar : Java.Lang.Object
	{
		readonly DateTime time;

		Calendar(DateTime time)
		{
			this.time = time;
		}

		/// <summary>A calendar set to now, in the device's local time.</summary>
		public static Calendar GetInstance(Locale locale)
		{
			return new Calendar(DateTime.Now);
		}

		/// <summary>A field's value; months count from 0 as in Java.</summary>
		public int Get(CalendarField field)
		{
			switch (field)
			{
				case CalendarField.Year: return time.Year;
				case CalendarField.Month: return time.Month - 1;
				case CalendarField.DayOfMonth: return time.Day;
				case CalendarField.HourOfDay: return time.Hour;
				case CalendarField.Minute: return time.Minute;
				case CalendarField.Second: return time.Second;
				default: throw new ArgumentOutOfRangeException(nameof(field));
			}
		}
	}

	public enum CalendarField
	{
		Year = 1,
		Month = 2,
		DayOfMonth = 5,
		HourOfDay = 11,
		Minute = 12,
		Second = 13,
	}
}
