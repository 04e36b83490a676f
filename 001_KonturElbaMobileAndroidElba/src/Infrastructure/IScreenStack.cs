namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
	/// <summary>
	/// Which of the root screens are open.
	/// </summary>
	public interface IScreenStack
	{
		bool IsDashboardExist { get; }
		bool IsPinCodeExist { get; }
	}
}
