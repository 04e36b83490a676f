/*
 * Shows alerts through IDialogs, either from an AlertActionResult or from a bare message.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    public class AlertActionResultExecutor : IActionResultExecutor<AlertActionResult>
    {
        private readonly Dialogs.IDialogs dialogs;

        public AlertActionResultExecutor(Dialogs.IDialogs dialogs)
        {
            this.dialogs = dialogs;
        }

        /// <summary>
        /// Extra overload outside the executor interface that shows a message with no title.
        /// </summary>
        public void Execute(string message)
        {
            dialogs.NewAlert()
                .SetMessage(message)
                .Show();
        }

        public void Execute(AlertActionResult actionResult)
        {
            // The Title may be null when the result was built from a message alone.
            dialogs.NewAlert().SetData(actionResult.Title, actionResult.Message).Show();
        }
    }
}
