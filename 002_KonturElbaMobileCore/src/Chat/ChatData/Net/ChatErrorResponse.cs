/*
 * JSON error reply holding a status string and an array of messages.
 */
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatErrorResponse
	{
		[JsonProperty("errorStatus")]
		public string ErrorStatus { get; set; }
		[JsonProperty("errorMessages")]
		public string[] ErrorMessages { get; set; }
	}
}
