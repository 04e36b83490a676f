/*
 * Downloads letter attachments and prints them page by page. Every request is scoped by the
 * organization id read from the shared organization context at call time. Printing is a three-step
 * exchange. A POST starts a job and returns a ticket. The ticket is polled until the server
 * reports it ready. The returned PrintResult then fetches each page image on demand with the same
 * ticket.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Api.Printing;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Reporting;

namespace Kontur.Elba.Mobile.Core.Api.Letters
{
    public class LetterAttachmentsApi : ILetterAttachmentsApi
    {
        private readonly IElbaEndpoint elbaEndpoint;
        private readonly IOrganizationContext organizationContext;

        public LetterAttachmentsApi(IElbaEndpoint elbaEndpoint, IOrganizationContext organizationContext)
        {
            this.elbaEndpoint = elbaEndpoint;
            this.organizationContext = organizationContext;
        }

        /// <summary>
        /// The cancellation token only affects copying the body. Fetching the response itself does
        /// not take it.
        /// </summary>
        public async Task<ServerFileResult> GetFile(Guid fileId, CancellationToken cancellationToken)
        {
            using (var response = await HttpHelpers.Get(elbaEndpoint, "MobileLetterAttachment/GetFile")
                                                   .WithOrganizationId(organizationContext.GetOrDefault())
                                                   .WithQuery("id", fileId.ToString())
                                                   .GetResponseAsync())
            {
                // The file name is read from the Content-Disposition header before the response is
                // disposed.
                var fileName = response.GetFileNameFromContentDisposition();
                var ms = new MemoryStream();
                // The body is fully buffered into memory with a 10,240-byte (10 * 1024) copy
                // buffer, so the stream returned outlives the disposed response.
                await (await response.ReadContentAsStreamAsync()).CopyToAsync(ms, 10 * 1024, cancellationToken);
                // Rewinding is needed because the copy leaves the position at the end. Without it,
                // readers would see an empty stream.
                ms.Position = 0;
                return new ServerFileResult(ms, fileName);
            }
        }

        public async Task<PrintResult> PrintAttachment(Guid fileId, CancellationToken cancellationToken)
        {
            // The ticket from this call identifies the print job in every later poll and page
            // download.
            var ticket = await BeginPrint(fileId).ConfigureAwait(false);
            // Polls every 500 ms. A job that takes 2 seconds needs about four or five status
            // requests.
            var pause = TimeSpan.FromMilliseconds(500);
            while (true)
            {
                // Cancellation is checked before each poll. The loop has no attempt limit and ends
                // only when the job is ready, cancelled, or a request throws.
                cancellationToken.ThrowIfCancellationRequested();
                var status = await GetPrintResult(ticket);
                if (status.IsReady)
                {
                    // The lambda captures the ticket, so pages can be downloaded later without
                    // restarting the job.
                    return new PrintResult(
                        status.PagesCount,
                        (page, token) => DownloadImage(ticket, page, token));
                }

                // A token cancelled during the pause ends the wait early with a cancellation
                // exception.
                await Task.Delay(pause, cancellationToken);
            }
        }

        /// <summary>
        /// The server expects the id under the name attachmentId, and it returns the ticket string.
        /// </summary>
        private async Task<string> BeginPrint(Guid documentId)
        {
            return await HttpHelpers.PostTo(elbaEndpoint, "MobileLetterAttachment/BeginPrint")
                                    .WithOrganizationId(organizationContext.GetOrDefault())
                                    .WithQuery("attachmentId", documentId.ToString())
                                    .ExecuteAsync<string>()
                                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Each call is one status check. The loop in PrintAttachment decides whether to repeat it.
        /// </summary>
        private Task<MobilePrintResult> GetPrintResult(string ticket)
        {
            return HttpHelpers.Get(elbaEndpoint, "MobileLetterAttachment/GetPrintResult")
                              .WithOrganizationId(organizationContext.GetOrDefault())
                              .WithQuery("ticket", ticket)
                              .ExecuteAsync<MobilePrintResult>();
        }

        /// <summary>
        /// Used only through PrintResult.DownloadPage. It returns the image stream for one page of
        /// the ticket's job.
        /// </summary>
        private async Task<Stream> DownloadImage(string ticket, int pageNumber, CancellationToken token)
        {
            return await HttpHelpers.Get(elbaEndpoint, "MobileLetterAttachment/GetPrintedImage")
                                    .WithOrganizationId(organizationContext.GetOrDefault())
                                    .WithQuery("ticket", ticket)
                                    .WithQuery("pageNumber", pageNumber.ToString())
                                    .GetStreamAsync(token);
        }
    }
}
