namespace Kontur.Elba.Mobile.Core.Helpers
{
	/// <summary>
	/// How DateTimeHelpers.FormatDateTime writes a date; any other value gives dd.MM.yyyy.
	/// </summary>
	public enum DateFormat
	{
		Actual,
		ActualTime,
		Time = ActualTime,
		Long,
		DateMonthYear,
	}
}
