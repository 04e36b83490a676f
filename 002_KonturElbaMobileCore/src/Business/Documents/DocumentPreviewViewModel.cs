/*
 * Screen model for previewing a document's printed pages. Init loads the document from local
 * storage by id, and LoadDataAsync must run afterwards: it waits for the document's create and
 * save commands, then fetches page images through DocumentPreviewCacheManager into ImagesStreams.
 * PaginateBucket and GetPaginatorText read those streams for the image viewer, and ShareDocument
 * hands the document to the sharing service.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentPreviewViewModel : ElbaViewModel, IAsynchronousModel, IInitableModel<Guid>, IImagesPreviewModel
    {
        private readonly IServer server;
        private readonly IOrganizationScope organizationScope;
        private readonly DocumentPreviewCacheManager documentPreviewCacheManager;

        public override DemoRegistrationBlockMode DemoRegistrationBlockMode => DemoRegistrationBlockMode.Hidden;

        public DocumentPreviewViewModel(  
            IServer server, IOrganizationScope organizationScope, DocumentPreviewCacheManager documentPreviewCacheManager)
        {
            this.server = server;
            this.organizationScope = organizationScope;
            this.documentPreviewCacheManager = documentPreviewCacheManager;
            // Starts as an empty array so paging and the paginator text work before any images are
            // loaded.
            ImagesStreams = new Stream[0];
        }

        public Document Document { get; private set; }

        public override string Title => Document.GetTitle() + " №"  +Document.Number;

        public bool Loaded { get; set; }
        public int StartImageIndex => 0;
        public Stream[] ImagesStreams { get; set; }
        public int CurrentPage { get; set; }
        public bool CanShare { get; set; }

        /// <summary>
        /// Throws EntityNotFoundException when no document with that id exists locally; Title and
        /// ShareDocument rely on Document being set here.
        /// </summary>
        public void Init(Guid documentId)
        {
            CanShare = false;
            Document = organizationScope.GetByIdOrDefault<Document>(documentId);

            if (Document == null)
            {
                throw new EntityNotFoundException("Документ был удалён на сервере");
            }
        }

        /// <summary>
        /// Returns a slice of the loaded streams: with 5 streams, startIndex 3 and count 4 give the
        /// last 2, and a start past the end gives an empty array.
        /// </summary>
        public Task<Stream[]> PaginateBucket(int startIndex, int count)
        {
            if (!ImagesStreams.IsEmpty())
            {
                return ImagesStreams.Skip(startIndex).Take(count).ToArray().AsTask();
            }
            
            return Array.Empty<Stream>().AsTask();
        }

        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
        {
            // When the caller passes no token, a local source supplies one so the same token
            // reaches every awaited call below.
            CancellationTokenSource cancellationTokenSource = null;
            if (cancelation == null)
            {
                cancellationTokenSource = new CancellationTokenSource();
                cancelation = cancellationTokenSource.Token;
            }
            Loaded = false;
            try
            {
                if (Document == null)
                {
                    return new NoActionResult();
                }
                
                // The create command is awaited before the save command, and both before the
                // download, so the images are requested only after these commands for this
                // document complete.
                await server.WaitForCompletion(new CreateDocumentCommand(Document.Id), cancelation.Value);
                await server.WaitForCompletion(new SaveDocumentCommand(Document.Id), cancelation.Value);
                ImagesStreams = await documentPreviewCacheManager.GetOrDownloadAndCacheDocumentImage(Document, cancelation.Value);
                Loaded = true;
                return new NoActionResult();
            }
            catch (OperationCanceledException)
            {
                // Cancellation leaves Loaded false and returns no action, so the screen stays open
                // without an alert.
                if (cancellationTokenSource != null)
                {
                    if (cancelation.Value.CanBeCanceled)
                    {
                        cancellationTokenSource.Cancel();
                    }
                }
                return new NoActionResult();
            }
            catch (Exception)
            {
                if (cancellationTokenSource != null)
                {
                    if (cancelation.Value.CanBeCanceled)
                    {
                        cancellationTokenSource.Cancel();
                    }
                }
                // Any other failure, whether from the commands or the download, closes the screen
                // with an alert instead of rethrowing.
                return new CloseScreenAndShowAlertResult(new AlertData()
                {
                    Title = "Ошибка скачивания изображения",
                    Message = "Возможно, прозошёл сбой сети или документ был удалён на сервере"
                });
            }
        }
        /// <summary>
        /// currentPage is zero-based: page 0 of 3 images gives "1 из 3", and with no images the
        /// text is empty.
        /// </summary>
        public string GetPaginatorText(int currentPage)
        {
            if (ImagesStreams.Length == 0)
            {
                return string.Empty;
            }
                
            return $"{currentPage + 1} из {ImagesStreams.Length}";
        }

        public IActionResult ShareDocument()
        {
            return ShareDocumentService.GoToShareDocuments(new[] { Document });
        }
    }
}
