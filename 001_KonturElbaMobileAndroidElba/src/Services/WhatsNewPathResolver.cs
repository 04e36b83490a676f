/*
 * Builds locations of the bundled What's New files: a file URL into the app's assets for HTML, and
 * a plain assets-relative path for pictures.
 */
using Kontur.Elba.Mobile.Core.Infrastructure;

namespace Kontur.Elba.Mobile.AndroidElba.Services
{
    public class WhatsNewPathResolver : IWhatsNewPathResolver
    {
        public string GetFullHtmlPath(string fileName)
        {
            return $"file:///android_asset/WhatsNew/{fileName}";
        }

        public string GetFullPicturePath(string fileName)
        {
            return $"WhatsNew/{fileName}";
        }
    }
}
