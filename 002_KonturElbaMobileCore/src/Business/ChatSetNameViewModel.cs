/*
 * Edits the user's display name for the support chat, either changing an existing name or setting
 * one when entering the chat. Init loads the stored name, and only in SetName mode with no stored
 * name falls back to a predicted one. SaveName trims the input, rejects empty text with an alert,
 * stores it locally, sends it to the chat client, then either closes or moves on to the
 * full-screen chat.
 */
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business
{
    [ViewModelApiRestrictions(Storage.RestrictionType.Chat)]
    public class ChatSetNameViewModel : ElbaViewModel, IInitableModel<ChatSetNameViewModel.Mode>
    {
        private readonly ChatClient chatClient;
        private readonly ChatUserNameStore chatUserNameStore;

        public enum Mode
        {
            ChangeName,

            SetName,
            /// <summary>
            /// Default and Popup are aliases sharing the values of ChangeName and SetName, so they
            /// compare equal to them.
            /// </summary>
            Default = ChangeName,
            Popup = SetName,
        }

        public override string Title
        {
            get
            {
                if (ModelMode == Mode.SetName)
                    return "Чат с поддержкой";
                return string.Empty;
            }
        }

        public string NamePlaceholder
        {
            get
            {
                if (ModelMode == Mode.SetName)
                    return "Ваше имя";
                return "Имя";
            }
        }

        public Mode ModelMode { get; private set; }

        public string Name { get; set;  }

        public bool SaveNameButtonEnabled
        {
            // The name is trimmed first, so a whitespace-only name such as "   " keeps the button
            // disabled.
            get { return StringHelpers.IsFilled(StringHelpers.EmptyIfNull(Name).Trim()); }
        }

        public ChatSetNameViewModel(ChatClient chatClient, ChatUserNameStore chatUserNameStore)
        {
            this.chatClient = chatClient;
            this.chatUserNameStore = chatUserNameStore;
        }

        public void Init(Mode mode)
        {
            ModelMode = mode;
            Name = chatUserNameStore.Name;
            if (StringHelpers.IsNotFilled(Name) && ModelMode == Mode.SetName)
                Name = chatUserNameStore.PredictName();
        }

        public IActionResult SaveName()
        {
            var normalizedName = StringHelpers.EmptyIfNull(Name).Trim();
            if (StringHelpers.IsNotFilled(normalizedName))
                return new AlertActionResult("Пожалуйста укажите ваше имя");

            chatUserNameStore.Name = normalizedName;

            chatClient.ChangeName(normalizedName);
            if (ModelMode == Mode.ChangeName)
                return Close();

            // In SetName mode the chat opens next, with this screen left out of the history.
            return GoToFullscreen<ChatViewModel>(ScreenHistory.SkipMyself);
        }
    }
}
