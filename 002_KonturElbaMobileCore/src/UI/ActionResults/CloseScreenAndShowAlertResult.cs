/*
 * Asks for the current screen to close together with an alert, optionally with buttons. The file
 * also defines ButtonForDialog, a caption paired with an action.
 */
using System;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    public class CloseScreenAndShowAlertResult : IActionResult
    {
        /// <summary>
        /// The close button is the alert's main one, the button to the support chat its hide one.
        /// </summary>
        public CloseScreenAndShowAlertResult(string message, ButtonForAlert buttonForClose = null, ButtonForAlert buttonForChat = null)
        {
            // The message is wrapped in a new AlertData, which leaves its Title unset.
            AlertMessage = new AlertData {Message = message};
            MainButton = buttonForClose;
            HideButton = buttonForChat;
        }

        /// <summary>
        /// With this constructor MainButton and HideButton stay null.
        /// </summary>
        public CloseScreenAndShowAlertResult(AlertData data)
        {
            AlertMessage = data;
        }

        public AlertData AlertMessage { get; private set; }
        public ButtonForAlert MainButton { get; }
        public ButtonForAlert HideButton { get; }
    }

    /// <summary>
    /// Action is a factory, so its result is built only when it is invoked.
    /// </summary>
    public class ButtonForDialog : IActionResult
    {
        public string Text { get; private set; }
        public Func<IActionResult> Action { get; private set; }

        public ButtonForDialog(string text, Func<IActionResult> action)
        {
            Text = text;
            Action = action;
        }
    }
}
