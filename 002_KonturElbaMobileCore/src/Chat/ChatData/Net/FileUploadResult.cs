/*
 * Result of a file upload: the stored file's URL and its original name.
 */
namespace Kontur.Elba.Mobile.Core.Chat.ChatData.Net
{
	public class FileUploadResult
	{
		public string FileUrl { get; set; }

		public string OriginalFileName { get; set; }
	}
}
