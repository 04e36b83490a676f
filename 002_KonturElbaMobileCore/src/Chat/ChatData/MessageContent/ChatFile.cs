/*
 * JSON value type holding a file's link, size in bytes and original name. Extension is derived
 * from the name, with a null name counting as empty, and is not serialized.
 */
using Kontur.Elba.Mobile.Core.Helpers;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData.MessageContent
{
	/// <summary>
	/// Данные файла.
	/// </summary>
	public struct ChatFile
	{
		[JsonProperty("FileLink")]
		public string FileLink { get; set; }

		[JsonProperty("FileSize")]
		public int FileSizeInBytes { get; set; }

		[JsonProperty("OriginalFileName")]
		public string OriginalFileName { get; set; }

		[JsonIgnore]
		public string Extension => StringHelpers.GetFileExtension(StringHelpers.EmptyIfNull(OriginalFileName));
	}
}
