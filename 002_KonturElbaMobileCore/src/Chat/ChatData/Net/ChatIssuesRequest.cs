/*
 * JSON request body carrying only the source URL.
 */
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatIssuesRequest
	{
		[JsonProperty("sourceUrl")]
		public string SourceUrl { get; set; }
	}
}
