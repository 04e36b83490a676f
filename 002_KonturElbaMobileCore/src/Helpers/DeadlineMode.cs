namespace Kontur.Elba.Mobile.Core.Helpers
{
	/// <summary>
	/// Whether a deadline text shows the year: always, never, or only when it is not the current
	/// year (Notforce).
	/// </summary>
	public enum DeadlineMode
	{
		Notforce,
		ForceYear,
		ForceWithoutYear,
	}
}
