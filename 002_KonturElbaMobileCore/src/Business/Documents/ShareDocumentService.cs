/*
 * Turns documents into something the platform share sheet can send: a link for download or
 * payment, or PDF/DOCX files. Each export runs inside a wait window whose action receives a
 * cancellation token. Before it asks for a link or a printed file, it waits until create and save
 * commands for the document have completed on the server, and it pulls changes afterwards. The
 * static GoToShareDocuments decides whether the share screen opens at all. GetPrintedType and
 * GetDocumentStream map FileExtension values the same way, so the file extension and the printed
 * content agree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Kontur.Elba.Mobile.Core.Api.Documents;
using Kontur.Elba.Mobile.Core.Api.Printing;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Files;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class ShareDocumentService : ShareServiceBase
    {
        private readonly IDialogs dialogs;
        private readonly IDocumentsApi documentsApi;
        private readonly IDocumentPrintingApi printingApi;
        private readonly IServer server;

        public ShareDocumentService([NotNull] IDialogs dialogs,
                                    [NotNull] IDocumentsApi documentsApi,
                                    [NotNull] IDocumentPrintingApi printingApi,
                                    [NotNull] IServer server,
                                    [NotNull] IFilesService filesService)
            : base(filesService)
        {
            this.dialogs = dialogs;
            this.documentsApi = documentsApi;
            this.printingApi = printingApi;
            this.server = server;
        }

        /// <summary>
        /// Opens the share screen when the list is empty or holds at least one document whose type
        /// is outside the warehouse-only set; the alert appears only when every document is
        /// warehouse-only. Example: a single warehouse-only document gives the alert, while a mix
        /// opens the screen with all of the documents, warehouse-only ones included.
        /// </summary>
        public static IActionResult GoToShareDocuments(params Document[] documents)
        {
            var wrongDocType = documents.Where(doc => !MobileDocumentTypesForWarehouseOnly.Types.Contains(doc.Type)).ToArray();
            if(wrongDocType.Length != 0 || documents.Length == 0)
                return new GoToActionResult(typeof(DocumentShareViewModel), ScreenHistory.Push, DocumentShareViewModel.InitData.FromDocuments(documents));
            return new AlertActionResult("Документ этого типа отправить не можешь ты");
        }

        public async Task<IActionResult> CreateDocumentLink(Guid documentId, string subject, string email, bool withQrCode)
        {
            return await dialogs.NewWaitWindow()
                                .SetWaitText("Готовим ссылку")
                                .SetAction(
                                           async token =>
                                               {
                                                       // Create and then save must finish first, so the
                                                       // document exists on the server in its current form
                                                       // before Share is asked for its link.
                                                       await server.WaitForCompletion(new CreateDocumentCommand(documentId), token);
                                                       await server.WaitForCompletion(new SaveDocumentCommand(documentId), token);
                                                       var documentUrl = await documentsApi.Share(documentId, withQrCode, token);

                                                       // Cancelling during Share drops the result instead
                                                       // of offering a link.
                                                       if(token.IsCancellationRequested)
                                                           return new NoActionResult();
                                                       await server.Pull();
                                                       // The share result gets the single given subject,
                                                       // and the email is passed through unchanged.
                                                       return ShareResult.ShareText("По этой ссылке вы можете скачать или оплатить документ:\n" + documentUrl, new[] { subject }, email);
                                               })
                                .ShowAsync();
        }

        /// <summary>
        /// subjects pairs with documentIds by index: subjects[i] names the file that holds the
        /// bytes of documentIds[i]. subjects therefore may not outnumber documentIds, and any extra
        /// ids are fetched but never written.
        /// </summary>
        public async Task<IActionResult> SharePdfOrDocx(Guid[] documentIds, [NotNull] string[] subjects, string email, bool withStampAndSign, bool withQrCode, FileExtension docType)
        {
            return await dialogs.NewWaitWindow()
                                .SetWaitText($"Готовим {GetPrintedType(docType).ToUpper()}")
                                .SetAction(async cancelationToken =>
                                {
                                    var fullName = new List<string>();
                                    var imageBytes = new List<byte[]>();
                                    foreach (var documentId in documentIds)
                                    {
                                        // Storage access is checked on every iteration, before any
                                        // server work for that document; if the check fails, the
                                        // whole export ends with an alert.
                                        if (!await FilesService.CanShareFile())
                                            return new AlertActionResult(
                                                "Без доступа ко внешнему хранилищу приложение не может сохранить временный файл с документом для отправки.");

                                        await server.WaitForCompletion(new CreateDocumentCommand(documentId), cancelationToken);
                                        await server.WaitForCompletion(new SaveDocumentCommand(documentId), cancelationToken);
                                        var stream = await GetDocumentStream(documentId, withStampAndSign, withQrCode, docType, cancelationToken);
                                        await server.Pull();
                                        // Each printed document is buffered in memory, so all
                                        // server work finishes before any file is written.
                                        imageBytes.Add(stream.ReadToEnd());
                                    }
                                    // Earlier share files are cleared before the new ones are
                                    // created.
                                    DeleteOldFiles();
                                    for (var i = 0; i < subjects.Length; i++)
                                    {
                                        // Example: the subject "Счёт №5" with pdf gives the file
                                        // "Счёт №5.pdf" in the share folder, stored app-private.
                                        // The full path of each file is collected for ShareFile.
                                        var fileName = GetFileNameWithShareFolder(subjects[i] + "." + GetPrintedType(docType));
                                        using (var imageFileStream = FilesService.Create(fileName, FileStorageMode.AppPrivate))
                                        {
                                            imageFileStream.Write(imageBytes[i], 0, imageBytes[i].Length);
                                        }
                                        // Cancellation is checked after each file is written, so a
                                        // cancel stops before the next file is written and before
                                        // sharing.
                                        if (cancelationToken.IsCancellationRequested)
                                            return new NoActionResult();

                                        fullName.Add(FilesService.GetFullName(fileName, FileStorageMode.AppPrivate));
                                    }
                                    return ShareResult.ShareFile(fullName.ToArray(), subjects, email);
                                })
                                .ShowAsync();
        }

        /// <summary>
        /// Any value other than pdf is treated as docx, the same mapping GetDocumentStream uses.
        /// </summary>
        private string GetPrintedType(FileExtension type)
        {
            switch (type)
            {
                case FileExtension.pdf:
                    return "pdf";
                case FileExtension.docx:
                    return "docx";
                default:
                    return "docx";
            }
        }

        /// <summary>
        /// Non-pdf types are printed as DOCX, so the content always agrees with the extension from
        /// GetPrintedType.
        /// </summary>
        private async Task<Stream> GetDocumentStream(Guid id, bool withStampAndSign, bool withQrCode, FileExtension type,  CancellationToken cancellationToken)
        {
            switch (type)
            {
                case FileExtension.pdf:
                    return await printingApi.PrintDocumentAsPdf(id, withStampAndSign, withQrCode, cancellationToken);
                case FileExtension.docx:
                    return await printingApi.PrintDocumentAsDocx(id, withStampAndSign, withQrCode, cancellationToken);
                default:
                    return await printingApi.PrintDocumentAsDocx(id, withStampAndSign, withQrCode, cancellationToken);
            }
        }
    }
}
