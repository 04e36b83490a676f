/*
 * JSON reply whose messages array maps to ChatMessageResponse items.
 */
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatGetMessagesResponse
	{
		[JsonProperty("messages")]
		public ChatMessageResponse[] messageResponse { get; set; }
	}
}
