/*
 * Base for chat messages that carry a file. The file metadata is fixed at construction, while the
 * loading state and downloaded bytes exist only at runtime and are skipped by JSON.
 */
using Kontur.Elba.Mobile.Core.Chat.ChatData.MessageContent;
using Kontur.Elba.Mobile.Core.Helpers;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	public abstract class ChatFileView : ChatMessageView
	{
		public ChatFile ChatFile { get; }

		[JsonIgnore]
		public ChatFileLoadingState LoadingState { get; set; }

		[JsonIgnore]
		public byte[] Bytes { get; set; }

		/// <summary>
		/// The extension goes through EmptyIfNull before the image check, so a missing name counts
		/// as not an image.
		/// </summary>
		[JsonIgnore]
		public bool IsImage => StringHelpers.ExtensionIsImage(StringHelpers.EmptyIfNull(ChatFile.Extension));

		protected ChatFileView(ChatFile chatFile)
		{
			ChatFile = chatFile;
		}

		public override string ToString()
		{
			return base.ToString() + " " + ChatFile.OriginalFileName;
		}
	}
}
