/*
 * One slide in a picture sequence: caption text, image file name, and a clip-to-bounds flag that
 * defaults to false.
 */
namespace Kontur.Elba.Mobile.Core.DomainModel.ElbaContent
{
	public class WhatsNewPicture
	{
		public string Text { get; set; }

		public string FileName { get; set; }

		public bool ClipToBounds { get; set; }

		public WhatsNewPicture(string text, string fileName, bool clipToBounds = false)
		{
			Text = text;
			FileName = fileName;
			ClipToBounds = clipToBounds;
		}
	}
}
