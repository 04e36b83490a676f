/*
 * Content made of one image file, with an optional subtitle that is null when omitted and a
 * clip-to-bounds flag that defaults to false.
 */
namespace Kontur.Elba.Mobile.Core.DomainModel.ElbaContent
{
	public class WhatsNewSinglePicture : IWhatsNewContent
	{
		public string FileName { get; set; }

		public string Subtitle { get; set; }

		public bool ClipToBounds { get; set; }

		public WhatsNewSinglePicture(string fileName, string subtitle = null, bool clipToBounds = false)
		{
			FileName = fileName;
			Subtitle = subtitle;
			ClipToBounds = clipToBounds;
		}
	}
}
