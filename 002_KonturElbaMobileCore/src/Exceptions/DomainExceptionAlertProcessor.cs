/*
 * Shows the alert used for domain errors, built from either a plain message or prepared alert
 * data, with a main button that contacts support and a close button. The support action is decided
 * when the button is tapped. If the session can be restored, it navigates to the chat screen and
 * pushes it onto history. Otherwise it executes an email action built by the support email helper.
 * Both helpers are Lazy, so they are only created when the button is pressed. ExceptionsHandler
 * routes its API domain errors and JSON parse errors through here.
 */
using System;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.Core.Exceptions
{
    public class DomainExceptionAlertProcessor
    {
        private readonly Dialogs dialogs;
        private readonly Session session;
        private readonly Lazy<SupportEmailHelper> supportEmailHelper;
        private readonly Lazy<ChatScreenNavigationHelper> chatScreenNavigationHelper;
        private readonly IActionResultExecutor<GoToFullscreenActionResult> goToFullscreenActionResultExecutor;
        private readonly IActionResultExecutor<SendEmailResult> sendEmailResultExecutor;

        public DomainExceptionAlertProcessor(Dialogs dialogs, Session session, Lazy<SupportEmailHelper> supportEmailHelper,
            Lazy<ChatScreenNavigationHelper> chatScreenNavigationHelper,
            IActionResultExecutor<GoToFullscreenActionResult> goToFullscreenActionResultExecutor,
            IActionResultExecutor<SendEmailResult> sendEmailResultExecutor)
        {
            this.dialogs = dialogs;
            this.session = session;
            this.supportEmailHelper = supportEmailHelper;
            this.chatScreenNavigationHelper = chatScreenNavigationHelper;
            this.goToFullscreenActionResultExecutor = goToFullscreenActionResultExecutor;
            this.sendEmailResultExecutor = sendEmailResultExecutor;
        }

        public void ShowDomainExceptionAlert(string message)
        {
            ShowDomainExceptionAlertInternal(dialogs.NewAlert().SetMessage(message));
        }

        public void ShowDomainExceptionAlert(AlertData alertData)
        {
            ShowDomainExceptionAlertInternal(dialogs.NewAlert().SetData(alertData));
        }
        
        private void ShowDomainExceptionAlertInternal(AlertBuilder builder)
        {
            builder.SetMainButton(GetChatButton(), false)
                .SetHideButton(GetCloseButton(), false)
                .Show();
        }

        public ButtonForAlert GetCloseButton()
        {
            return new ButtonForAlert("Закрыть");
        }

        public ButtonForAlert GetChatButton()
        {
            return new ButtonForAlert(
                "Написать в поддержку",
                () =>
                {
                    // CanRestore is read at tap time, not when the alert is built, so a session
                    // restored or lost while the alert is open changes which path runs.
                    if (session.CanRestore())
                        goToFullscreenActionResultExecutor.Execute(chatScreenNavigationHelper.Value.GoToChat(ScreenHistory.Push));
                    else
                        sendEmailResultExecutor.Execute(supportEmailHelper.Value.GetFeedbackActionResult(null));
                }
            );
        }
    }
}
