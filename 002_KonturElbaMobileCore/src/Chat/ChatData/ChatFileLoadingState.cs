namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	/// <summary>
	/// Whether a file of a chat message is on the device. Default means not checked yet.
	/// </summary>
	public enum ChatFileLoadingState
	{
		Default,
		NotLoaded,
		Loading,
		Loaded,

		Success = Loaded
	}
}
