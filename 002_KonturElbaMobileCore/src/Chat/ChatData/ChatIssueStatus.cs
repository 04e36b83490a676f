namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	/// <summary>
	/// The state of the open issue of a chat.
	/// </summary>
	public enum ChatIssueStatus
	{
		Assigned,
		Offline
	}
}
