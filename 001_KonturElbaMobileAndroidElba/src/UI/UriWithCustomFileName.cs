/*
 * Immutable pair of an image content URI and the file name reported with it when the image is
 * selected.
 */
using Android.Net;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class UriWithCustomFileName
    {
        public Uri Uri { get; }
        public string Filename { get; }

        public UriWithCustomFileName(Uri uri, string filename)
        {
            this.Uri = uri;
            this.Filename = filename;
        }
    }
}
