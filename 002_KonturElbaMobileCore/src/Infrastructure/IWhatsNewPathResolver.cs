namespace Kontur.Elba.Mobile.Core.Infrastructure
{
    /// <summary>
    /// Full paths of the files of "what's new" items.
    /// </summary>
    public interface IWhatsNewPathResolver
    {
        string GetFullHtmlPath(string fileName);
        string GetFullPicturePath(string fileName);
    }
}
