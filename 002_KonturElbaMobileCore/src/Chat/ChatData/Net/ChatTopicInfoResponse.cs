/*
 * JSON reply describing a topic: its name, how many technicians are available, whether chat is
 * available now, and an error message.
 */
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class ChatTopicInfoResponse
	{
		[JsonProperty("availableTechnicianCount")]
		public int AvailableTechnicianCount { get; set; }

		[JsonProperty("topicName")]
		public string TopicName { get; set; }

		[JsonProperty("isChatAvailableNow")]
		public bool IsChatAvailableNow { get; set; }

		[JsonProperty("errorMessage")]
		public string ErrorMessage { get; set; }
	}
}
