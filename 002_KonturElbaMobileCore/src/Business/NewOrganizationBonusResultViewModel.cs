/*
 * View model for the screen that reports the outcome of a bonus activation. Init stores the
 * result, and the title, description and visible button are derived from it. On failure, GoToChat
 * opens the support chat. Non-breaking spaces keep chosen words on one line.
 */
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.Core.Business
{
    public class NewOrganizationBonusResultViewModel : ElbaViewModel, IInitableModel<MobileBonusActivationResult>
    {
        private readonly ChatScreenNavigationHelper chatScreenNavigationHelper;
        private readonly ICurrentPlatformDetector currentPlatformDetector;

        private const string nbsp = "\u00A0";

        public MobileBonusActivationResult Result { get; private set; }

        /// <summary>
        /// Exactly one of the two buttons is visible for any result.
        /// </summary>
        public bool ShowNormalButton => Result != MobileBonusActivationResult.Failed;
        public bool ShowFailButton => Result == MobileBonusActivationResult.Failed;

        public string TextTitle
        {
            get
            {
                switch (Result)
                {
                    case MobileBonusActivationResult.Activated:
                        return $"Вы получили год Эльбы в{nbsp}подарок!";
                    case MobileBonusActivationResult.Repeated:
                        return $"Вы получили 30 дней Эльбы в{nbsp}подарок!";
                    default:
                        // Every result other than Activated or Repeated, including Failed, gets
                        // this failure title.
                        return $"К сожалению, вы не можете получить подарок. Возможно, вы{nbsp}уже активировали его в{nbsp}прошлом";
                }
            }
        }

        public string TextDescription
        {
            get
            {
                switch (Result)
                {
                    case MobileBonusActivationResult.Activated:
                    case MobileBonusActivationResult.Repeated:
                        return $"Все возможности Эльбы на тарифе «Премиум» теперь{nbsp}ваши — успевайте использовать{nbsp}:)";
                    case MobileBonusActivationResult.Failed:
                    default:
                        // The support link is put on its own line with "\n" on iOS and with a <br>
                        // tag on other platforms.
                        if (currentPlatformDetector.GetPlatform() == MobilePlatform.Ios)
                        {
                            return $"Если у вас возникли вопросы,\n<a href='#'>напишите в техподдержку</a>";
                        }
                        return $"Если у вас возникли вопросы,<br><a href='#'>напишите в техподдержку</a>";
                }
            }
        }

        public NewOrganizationBonusResultViewModel(ChatScreenNavigationHelper chatScreenNavigationHelper, ICurrentPlatformDetector currentPlatformDetector)
        {
            this.chatScreenNavigationHelper = chatScreenNavigationHelper;
            this.currentPlatformDetector = currentPlatformDetector;
        }

        public void Init(MobileBonusActivationResult result)
        {
            Result = result;
        }

        public IActionResult GoToChat()
        {
            if (Result == MobileBonusActivationResult.Failed)
            {
                // SkipMyself is passed so this result screen is left out of the history when the
                // chat opens.
                return chatScreenNavigationHelper.GoToChat(ScreenHistory.SkipMyself);
            }

            // For any result except Failed, the chat action does nothing.
            return new NoActionResult();
        }

        public IActionResult CloseScreen()
        {
            return Close();
        }
    }
}
