namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	/// <summary>
	/// The sending state of the user's own message.
	/// </summary>
	public enum MessageSendType
	{
		Sending,
		Sent,
		Offline,
		Error
	}
}
