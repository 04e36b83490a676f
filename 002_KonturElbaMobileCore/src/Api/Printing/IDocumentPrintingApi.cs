/*
 * Document printing: fetching a server file, printing a document to a print result, or rendering
 * it as a PDF or DOCX stream with optional stamp, signature and QR code. Every call requires a
 * cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Storage;
using IO=System.IO;

namespace Kontur.Elba.Mobile.Core.Api.Printing
{
    public interface IDocumentPrintingApi
    {
		Task<ServerFileResult> GetFile(Guid fileId, CancellationToken cancellation);
		Task<PrintResult> PrintDocument(Guid documentId, CancellationToken cancellation);
		Task<IO.Stream> PrintDocumentAsPdf(Guid documentId, bool withStampAndSign, bool withQrCode, CancellationToken cancellation);
		Task<IO.Stream> PrintDocumentAsDocx(Guid documentId, bool withStampAndSign, bool withQrCode, CancellationToken cancellation);
    }
}
