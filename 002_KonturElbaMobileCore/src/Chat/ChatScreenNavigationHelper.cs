/*
 * Routes to the chat screen, but opens the name-entry screen in SetName mode while no chat user
 * name is saved.
 */
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Chat
{
	public class ChatScreenNavigationHelper
	{
		private readonly ChatUserNameStore chatUserNameStore;

		public ChatScreenNavigationHelper(ChatUserNameStore chatUserNameStore)
		{
			this.chatUserNameStore = chatUserNameStore;
		}

		public GoToFullscreenActionResult GoToChat(ScreenHistory screenHistory = ScreenHistory.Push)
		{
			if (!chatUserNameStore.NameSaved)
				return ElbaViewModel.GoToFullscreen<ChatSetNameViewModel, ChatSetNameViewModel.Mode>(ChatSetNameViewModel.Mode.SetName, screenHistory);
			return ElbaViewModel.GoToFullscreen<ChatViewModel>(screenHistory);
		}

		/// <summary>
		/// The text reaches the chat screen only when a name exists. Otherwise the text is dropped
		/// and the name screen opens, always pushed onto the history.
		/// </summary>
		public GoToFullscreenActionResult GoToChat(string text)
		{
			if (!chatUserNameStore.NameSaved)
				return ElbaViewModel.GoToFullscreen<ChatSetNameViewModel, ChatSetNameViewModel.Mode>(ChatSetNameViewModel.Mode.SetName, ScreenHistory.Push);
			return ElbaViewModel.GoToFullscreen<ChatViewModel, string>(text, ScreenHistory.Push);
		}
	}
}
