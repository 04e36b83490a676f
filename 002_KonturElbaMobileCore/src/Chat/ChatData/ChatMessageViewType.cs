namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	/// <summary>
	/// The kind of a message as the chat screen shows it. The Android screen names the same kinds
	/// differently, so those names are aliases; SystemTechnicianBusyMessage has no view of its own
	/// here.
	/// </summary>
	public enum ChatMessageViewType
	{
		User,
		UserFile,
		Technician,
		TechnicianFile,
		System,
		Rating,
		Elbik,
		NoTechnicians,
		SystemTechnicianBusyMessage,

		UserMessage = User,
		UserTextMessage = User,
		UserFileMessage = UserFile,
		TechnicianMessage = Technician,
		ApplyRecommendationExceptExtended = Technician,
		TechnicianFileMessage = TechnicianFile,
		SystemMessage = System,
		Rate = Rating,
		RateMessage = Rating,
		SystemTechnicianComingMessage = Elbik,
		ApplyRecommendationExtended = Elbik,
		NoTechniciansMessage = NoTechnicians,
		NoTechnicianAvailableMessage = NoTechnicians
	}
}
