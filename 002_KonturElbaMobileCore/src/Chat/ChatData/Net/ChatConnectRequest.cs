/*
 * JSON body for opening a chat: topic, source URL and extra string parameters, with the platform
 * fixed to one constant in every request.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatConnectRequest
	{
		[JsonProperty("topicName")]
		public string TopicName { get; set; }

		[JsonProperty("platform")]
		public string Platform { get; } = "ElbaMobile";

		[JsonProperty("sourceUrl")]
		public string SourceUrl { get; set; }

		[JsonProperty("additionalParameters")]
		public Dictionary<string, string> AdditionalParameters { get; set; }
	}
}
