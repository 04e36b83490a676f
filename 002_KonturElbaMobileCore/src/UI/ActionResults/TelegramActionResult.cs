/*
 * Asks for a Telegram channel to be opened by name.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    public class TelegramActionResult : IActionResult
    {
        public string ChannelName { get; }

        public TelegramActionResult(string channelName)
        {
            ChannelName = channelName;
        }
    }
}
