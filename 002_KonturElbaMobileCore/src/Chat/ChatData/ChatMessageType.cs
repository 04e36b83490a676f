namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	/// <summary>
	/// The type of a message as the chat service names it; the name is parsed without regard to
	/// case, and an unknown one gives None.
	/// </summary>
	public enum ChatMessageType
	{
		None,
		UserMessage,
		UserRepliedMessage,
		UserFile,
		UserConnected,
		UserDisconnected,
		UserSetName,
		TechnicianMessage,
		TechnicianRepliedMessage,
		TechnicianEditedMessage,
		TechnicianFile,
		TechnicianConnected,
		TechnicianDisconnected,
		ForwardedToTechnician,
		ForwardedToTopic,
		IssueClosed
	}
}
