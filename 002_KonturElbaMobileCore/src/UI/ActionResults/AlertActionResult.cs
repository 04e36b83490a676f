/*
 * Carries an alert's message and an optional title for AlertActionResultExecutor to show.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    public class AlertActionResult : IActionResult
    {
        public AlertActionResult(AlertData data)
        {
            Message = data.Message;
            Title = data.Title;
        }

        /// <summary>
        /// With this constructor Title stays null.
        /// </summary>
        public AlertActionResult(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
        public string Title { get; private set; }
    }
}
