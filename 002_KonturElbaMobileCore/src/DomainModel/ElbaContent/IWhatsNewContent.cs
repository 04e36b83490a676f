namespace Kontur.Elba.Mobile.Core.DomainModel.ElbaContent
{
	/// <summary>
	/// The body of a news item: HTML, a single picture or a collection of pictures.
	/// </summary>
	public interface IWhatsNewContent
	{
	}
}
