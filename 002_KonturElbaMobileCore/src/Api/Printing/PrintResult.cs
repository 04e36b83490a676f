/*
 * Holds the page count of a finished print job and fetches single pages through a downloader
 * function supplied by the printing APIs.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Api.Printing
{
    public class PrintResult
    {
        private readonly Func<int, CancellationToken, Task<Stream>> downloader;

        public PrintResult(int pagesCount, Func<int, CancellationToken, Task<Stream>> downloader)
        {
            this.downloader = downloader;
            PagesCount = pagesCount;
        }

        public int PagesCount { get; private set; }

        public Task<Stream> DownloadPage(int page, CancellationToken cancelation)
        {
            // Only the upper bound is checked. With PagesCount 3, page 3 reaches the downloader
            // and page 4 throws.
            if (page > PagesCount) throw new ArgumentOutOfRangeException();
            return downloader(page, cancelation);
        }
    }
}
