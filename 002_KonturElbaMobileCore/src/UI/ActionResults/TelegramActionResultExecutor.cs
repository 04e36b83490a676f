/*
 * Opens a Telegram channel through IUrlOpener.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    public class TelegramActionResultExecutor : IActionResultExecutor<TelegramActionResult>
    {
        private readonly IUrlOpener urlOpener;

        public TelegramActionResultExecutor(IUrlOpener urlOpener)
        {
            this.urlOpener = urlOpener;
        }

        public void Execute(TelegramActionResult actionResult)
        {
            // The channel name is inserted into the tg: link without escaping. The third argument
            // sits in the position that GoToUrlActionExecutor fills with OpenInApp.
            urlOpener.OpenUrl($"tg://resolve?domain={actionResult.ChannelName}", false, true, false);
        }
    }
}
