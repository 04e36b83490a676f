/*
 * What's-new content that points at an HTML file, named once at construction.
 */
namespace Kontur.Elba.Mobile.Core.DomainModel.ElbaContent
{
	public class WhatsNewHtmlContent : IWhatsNewContent
	{
		public string FileName { get; set; }

		public WhatsNewHtmlContent(string fileName)
		{
			FileName = fileName;
		}
	}
}
