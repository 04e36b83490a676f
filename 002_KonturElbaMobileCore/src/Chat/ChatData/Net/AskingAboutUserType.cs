namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	/// <summary>
	/// Whose state a request asks about: the user's or the technician's.
	/// </summary>
	public enum AskingAboutUserType
	{
		User,
		Technician
	}
}
