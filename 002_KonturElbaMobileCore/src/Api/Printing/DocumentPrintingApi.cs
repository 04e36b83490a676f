/*
 * Prints documents and downloads their files, with every request scoped by the organization id
 * read from the shared organization context at call time. There are two ways to print. The first
 * is the public PrintDocument overload, which POSTs BeginPrint for a ticket, polls GetPrintResult
 * every 500 ms until the job is ready, and returns a PrintResult whose page downloads reuse that
 * ticket. The second is a one-shot GET that returns the whole document as a PDF or DOCX stream.
 * GetFile buffers a stored file into memory so it outlives the HTTP response.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Reporting;

namespace Kontur.Elba.Mobile.Core.Api.Printing
{
    public class DocumentPrintingApi : IDocumentPrintingApi
    {
        private readonly IOrganizationContext organizationContext;
        private readonly IElbaEndpoint elbaEndpoint;

        public DocumentPrintingApi(IElbaEndpoint elbaEndpoint, IOrganizationContext organizationContext)
        {
            this.elbaEndpoint = elbaEndpoint;
            this.organizationContext = organizationContext;
        }

        /// <summary>
        /// The loop ends only when the server reports the job ready, the token is cancelled, or a
        /// request throws. There is no limit on attempts.
        /// </summary>
        public async Task<PrintResult> PrintDocument(Guid documentId, CancellationToken cancellation)
        {
            // The ticket returned here is the only link between the start call, the status polls
            // and the page downloads.
            var ticket = await BeginPrint(documentId).ConfigureAwait(false);
            var pause = TimeSpan.FromMilliseconds(500);
            while (true)
            {
                // Checked before every status request, so cancelling stops further polling even
                // between delays.
                cancellation.ThrowIfCancellationRequested();
                var status = await GetPrintResult(ticket);
                if (status.IsReady)
                {
                    // The closure keeps the ticket, so pages can be fetched whenever the caller
                    // asks.
                    return new PrintResult(
                        status.PagesCount,
                        (page, token) => DownloadImage(ticket, page, token));
                }

                // If the token is cancelled during this 500 ms wait, the delay throws and the loop
                // ends.
                await Task.Delay(pause, cancellation);
            }
        }

        /// <summary>
        /// The token covers only the body copy, not obtaining the response.
        /// </summary>
        public async Task<ServerFileResult> GetFile(Guid fileId, CancellationToken cancellation)
        {
            using (var response = await HttpHelpers.Get(elbaEndpoint, "MobilePrintDocument/GetFile")
                                                   .WithOrganizationId(organizationContext.GetOrDefault())
                                                   .WithQuery("id", fileId.ToString())
                                                   .GetResponseAsync())
            {
                // The name must be read while the response is still open, inside the using block.
                var fileName = response.GetFileNameFromContentDisposition();
                var ms = new MemoryStream();
                // The body is copied into a MemoryStream with a 10,240-byte buffer, so the data
                // stays available after the using block disposes the response.
                await (await response.ReadContentAsStreamAsync()).CopyToAsync(ms, 10 * 1024, cancellation);
                // Rewinds the stream so consumers start reading at the first byte instead of at
                // the end.
                ms.Position = 0;
                return new ServerFileResult(ms, fileName);
            }
        }

        /// <summary>
        /// Passes true as isPdf, which selects the PrintPdf route.
        /// </summary>
        public async Task<Stream> PrintDocumentAsPdf(Guid documentId, bool withStampAndSign, bool withQrCode, CancellationToken cancellation)
        {
            return await PrintDocument(documentId, withStampAndSign, withQrCode, true, cancellation);
        }

        /// <summary>
        /// Passes false as isPdf, which selects the PrintDocx route.
        /// </summary>
        public async Task<Stream> PrintDocumentAsDocx(Guid documentId, bool withStampAndSign, bool withQrCode, CancellationToken cancellation)
        {
            return await PrintDocument(documentId, withStampAndSign, withQrCode, false, cancellation);
        }

        /// <summary>
        /// This private overload differs from the polling PrintDocument above. It returns the
        /// rendered file stream in a single request.
        /// </summary>
        private async Task<Stream> PrintDocument(Guid documentId, bool withStampAndSign, bool withQrCode, bool isPdf, CancellationToken cancellation)
        {
            // The route is built from the flag. For example, isPdf true gives
            // MobilePrintDocument/PrintPdf. The flags are sent through bool.ToString, so each one
            // arrives as True or False.
            return await HttpHelpers.Get(elbaEndpoint, "MobilePrintDocument/Print" + (isPdf ? "Pdf" : "Docx"))
                                    .WithOrganizationId(organizationContext.GetOrDefault())
                                    .WithQuery("id", documentId.ToString())
                                    .WithQuery("withStampAndSign", withStampAndSign.ToString())
                                    .WithQuery("withQrCode", withQrCode.ToString())
                                    .GetStreamAsync(cancellation);
        }

        /// <summary>
        /// The id goes under the name documentId, and the server returns a ticket string.
        /// </summary>
        private async Task<string> BeginPrint(Guid documentId)
        {
            return await HttpHelpers.PostTo(elbaEndpoint, "MobilePrintDocument/BeginPrint")
                                    .WithOrganizationId(organizationContext.GetOrDefault())
                                    .WithQuery("documentId", documentId.ToString())
                                    .ExecuteAsync<string>()
                                    .ConfigureAwait(false);
        }

        /// <summary>
        /// One status request per call. PrintDocument decides whether to repeat it.
        /// </summary>
        private Task<MobilePrintResult> GetPrintResult(string ticket)
        {
            return HttpHelpers.Get(elbaEndpoint, "MobilePrintDocument/GetPrintResult")
                              .WithOrganizationId(organizationContext.GetOrDefault())
                              .WithQuery("ticket", ticket)
                              .ExecuteAsync<MobilePrintResult>();
        }

        /// <summary>
        /// Called only through the PrintResult downloader. It fetches one page image of the
        /// ticketed job.
        /// </summary>
        private async Task<Stream> DownloadImage(string ticket, int pageNumber, CancellationToken token)
        {
            return await HttpHelpers.Get(elbaEndpoint, "MobilePrintDocument/GetPrintedImage")
                                    .WithOrganizationId(organizationContext.GetOrDefault())
                                    .WithQuery("ticket", ticket)
                                    .WithQuery("pageNumber", pageNumber.ToString())
                                    .GetStreamAsync(token);
        }
    }
}
