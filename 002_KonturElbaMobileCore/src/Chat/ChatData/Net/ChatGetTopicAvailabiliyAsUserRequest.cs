using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	/// <summary>
	/// Запрос на получения информации о доступности топика.
	/// </summary>
	public class ChatGetTopicAvailabiliyAsUserRequest
	{
		/// <summary>
		/// Название топика.
		/// </summary>
		[JsonProperty("topicName")]
		public string TopicName { get; set; }
	}
}
