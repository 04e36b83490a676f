/*
 * Immutable pair of a file's content stream and its name.
 */
using System.IO;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class ServerFileResult
    {
        public Stream Stream { get; }
        public string FileName { get; }

        public ServerFileResult(Stream stream, string fileName)
        {
            Stream = stream;
            FileName = fileName;
        }
    }
}
