/*
 * Drives the document recognition screen through three states set by Init: offering a new
 * recognition (no task id, no result), a task in progress (task id but no result), and a finished
 * task (result set). While offering, Files holds the chosen attachments plus a trailing add-button
 * stub that opens the file picker. GoToRecognize checks the size, uploads through the recognition
 * manager behind a wait window, and then closes or shows a one-time hint. LoadDataAsync replaces
 * Files with cached or downloaded images of an existing recognized document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using ServerFileStream = Kontur.Elba.Mobile.Core.Storage.ServerFileStream;

namespace Kontur.Elba.Mobile.Core.Business.DocumentsRecognition
{
    public class DocumentRecognitionViewModel : ElbaViewModel, IInitableModel<DocumentRecognitionViewModel.InitData>, IAsynchronousModel
    {
        #region HelperClassesAndFields

        public class InitData
        {
            public Guid? Id { get; set; }
            public FileAttachResult[] Files { get; set; }
            public MobileDocumentType DocumentType { get; set; }
            public MobileDocumentRecognitionResultState? RecognitionResult { get; set; }
        }

        private readonly DocumentRecognitionFileAppender documentRecognitionFileAppender;
        private readonly IDialogs dialogs;
        private readonly IDocumentRecognitionManager documentRecognitionManager;
        private readonly IDocumentPreviewCacheManager documentPreviewCacheManager;
        private readonly OrganizationScope organizationScope;
        private readonly DocumentUpdatedMarker documentUpdatedMarker;
        private readonly AbonentState abonentState;
        
        private MobileDocumentType documentType;
        /// <summary>
        /// Placeholder item with a null File that stands for the add button; it is recognized by
        /// its Id, which stays the same for the life of this view model.
        /// </summary>
        private readonly DocumentRecognitionItem addButtonStub;

        private Guid? documentRecognitionTaskId;
        private RecognizedDocument recognizedDocument;
        /// <summary>
        /// Null until a result is known; together with documentRecognitionTaskId it decides the
        /// screen state used by Title, CancelButtonTitle and IsOfferRecognition.
        /// </summary>
        private MobileDocumentRecognitionResultState? recognitionResult;
        public bool LoadingOldImagesInProgress { get; set; }
        /// <summary>
        /// Set under the lock in GoToRecognize, so a second tap while an upload runs returns
        /// without starting another.
        /// </summary>
        private bool RecognitionInProgress { get; set; }
        private readonly object RecognitionInProgressObject = new object();

        private readonly MobilePlatform platform;
        private const int MaxFileSizeInMB = 100;
        #endregion

        public override string Title
        {
            get
            {
                // Offering shows the new-document title; otherwise the standard title is used,
                // with a "being recognized" suffix only while the task has no result.
                if (!IsOfferRecognition)
                {
                    return $"{(documentType.GetStandardTitle())} {(InProcessRecognitionTask ? "распознаётся" : "")}";
                }

                return documentType.GetNewTitle();
            }
        }

        public string CancelButtonTitle
        {
            get
            {
                if (recognitionResult != null)
                {
                    return "Удалить";
                }

                return "Прервать";
            }
        }

        public bool InProcessRecognitionTask
        {
            get
            {
                return documentRecognitionTaskId != null && recognitionResult == null;
            }
        }

        public bool IsOfferRecognition
        {
            get
            {
                return documentRecognitionTaskId == null && recognitionResult == null;
            }
        }

        public List<DocumentRecognitionItem> Files { get; private set; }

        public DocumentRecognitionViewModel(DocumentRecognitionFileAppender documentRecognitionFileAppender,
            IDialogs dialogs,
            IDocumentRecognitionManager documentRecognitionManager,
            IDocumentPreviewCacheManager documentPreviewCacheManager,
            OrganizationScope organizationScope,
            DocumentUpdatedMarker documentUpdatedMarker,
            AbonentState abonentState,
            ICurrentPlatformDetector currentPlatformDetector
        )
        {
            // Created before Init, so the same stub and Id survive repeated Init calls.
            addButtonStub = new DocumentRecognitionItem(null);
            this.documentRecognitionFileAppender = documentRecognitionFileAppender;
            this.dialogs = dialogs;
            this.documentRecognitionManager = documentRecognitionManager;
            this.documentPreviewCacheManager = documentPreviewCacheManager;
            this.organizationScope = organizationScope;
            this.documentUpdatedMarker = documentUpdatedMarker;
            this.abonentState = abonentState;
            platform = currentPlatformDetector.GetPlatform();
        }

        #region ViewModelMethods

        public void Init(InitData data)
        {
            RecognitionInProgress = false;
            documentType = data.DocumentType;
            // Each passed file gets a new item; data.Files must not be null, as Select would
            // throw.
            Files = data.Files.Select(x => new DocumentRecognitionItem(x)).ToList();
            documentRecognitionTaskId = data.Id;
            recognitionResult = data.RecognitionResult;

            if (documentRecognitionTaskId != null)
            {
                recognizedDocument = organizationScope.GetByIdOrDefault<RecognizedDocument>(documentRecognitionTaskId.Value);
                // When no files were passed but the stored recognized document has images, the
                // flag asks LoadDataAsync to fetch them.
                if (Files.IsEmpty() &&
                    recognizedDocument?.Info?.Images != null &&
                    recognizedDocument.Info.Images.Any())
                { 
                        LoadingOldImagesInProgress = true;
                }
            }

            // The stub is added only while offering a new recognition, so picking more files is
            // possible only then.
            if (IsOfferRecognition)
            {
                Files.Add(addButtonStub);
            }
        }

        public async Task<IActionResult> GoToCancelOrDeleteRecognition()
        {
            // With no result yet, the dialog confirms interrupting the task; afterwards it offers
            // deleting the scans, with a title only on Android and iOS-specific menu handling.
            if (recognitionResult == null)
            {
                return
                    await dialogs.NewAlert()
                        .SetTitle($"{documentType.GetStandardTitle()} распознаётся")
                        .SetMessage("Вы хотите прервать распознавание?")
                        .SetMainButton(new ButtonForAlert("Прервать", () => CancelOrDeleteRecognition()), true)
                        .SetHideButton("Закрыть")
                        .ShowAsync();
            }

            return await dialogs.NewAlert()
                .SetTitle(platform == MobilePlatform.Android ? "Удалить сканы?" : null)
                .SetMainButton(
                    new ButtonForAlert("Удалить", () => CancelOrDeleteRecognition()),
                    asHideButton: platform == MobilePlatform.Ios)
                .SetHideButton(new ButtonForAlert("Отменить"), asMainButton: false)
                .AsMenuWhenIos(true, true)
                .ShowAsync();
        }

        private IActionResult CancelOrDeleteRecognition()
        {
            // A screen opened to offer recognition has no task id, so it just closes.
            if (documentRecognitionTaskId.HasValue)
            {
                documentRecognitionManager.Cancel(documentRecognitionTaskId.Value);
            }

            return Close();
        }

        public async Task<IActionResult> GoToDeleteFile(DocumentRecognitionItem data)
        {
            return await dialogs.NewAlert()
                .AsMenuWhenIos(true, false)
                .SetMessage("Удалить файл?")
                .SetMainButton(new ButtonForAlert("Удалить", () => DeleteFile(data)), true)
                .SetHideButton("Отменить")
                .ShowAsync();
        }

        private IActionResult DeleteFile(DocumentRecognitionItem data)
        {
            // Item Ids are unique Guids, so Single finds exactly one match; it throws if the item
            // was already removed.
            Files.Remove(Files.Single(x => x.Id == data.Id));
            return new NoActionResult();
        }

        public async Task<IActionResult> GoToViewFile(DocumentRecognitionItem data)
        {
            // Tapping the stub opens the file picker instead of a preview.
            if (data.Id == addButtonStub.Id)
            {
                return await AddFile();
            }

            // Only a known, non-image name stops here: a null FileName yields null, which is not
            // false, so such a file still goes on to the preview.
            if (data.File.FileName?.FileNameIsImage() == false)
            {
                return NoActionResult.Instance;
            }

            // A failed attach has no local data to preview, so the user gets an alert instead.
            if (data.File.IsFailed)
            {
                return new AlertActionResult("Файл не найден на устройстве, но не беспокойтесь - распознавание успешно идёт на сервере");
            }

            return GoToModalFullScreen<DocumentRecognitionImagePreviewViewModel, DocumentRecognitionImagePreviewViewModel.InitData>(
                new DocumentRecognitionImagePreviewViewModel.InitData() {
                    FileStream = data.File.Stream,
                    CanDelete = IsOfferRecognition
                }, dataObject => {
                    // The preview hands back true when the user deleted the image there, which is
                    // offered only while IsOfferRecognition holds.
                    if (dataObject is bool deleteFile && deleteFile)
                    {
                        Files.Remove(Files.Single(x => x.Id == data.Id));
                    }
                });
        }

        private async Task<IActionResult> AddFile()
        {
            // A non-null ActionResult from the picker is returned unchanged, and Files stays as it
            // was.
            var result = await documentRecognitionFileAppender.SelectFilesForDocument();
            if (result.ActionResult != null)
            {
                return result.ActionResult;
            }

            // Removing the stub first and re-adding it after AddRange keeps it last; while a task
            // runs, it is neither removed nor added.
            if (!InProcessRecognitionTask)
            {
                Files.Remove(addButtonStub);
            }

            Files.AddRange(result.Files.Select(x => new DocumentRecognitionItem(x)).ToList());

            if (!InProcessRecognitionTask)
            {
                Files.Add(addButtonStub);
            }
            
            return new NoActionResult();
        }

        public async Task<IActionResult> GoToRecognize()
        {
            // A count of one is read as the stub alone, meaning no real file has been chosen.
            if (Files.Count == 1)
            {
                return new AlertActionResult("Выберите хотя бы один файл для распознавания");
            }

            // Stub items have a null File and are skipped. The limit is 100 × 1024 × 1024 =
            // 104,857,600 bytes summed over all files, so two 60 MB files (125,829,120 bytes) are
            // rejected.
            var filesBig = Files.Where(x => x.File != null).Sum(x => x.File.Bytes.Length) > MaxFileSizeInMB * 1024 * 1024;
            if (filesBig)
            {
                return new AlertActionResult($"Не получается отправить файлы общим размером более {MaxFileSizeInMB} Мб");
            }
            
            
            IActionResult result;
            // The check and the set happen under one lock, so two overlapping calls cannot both
            // pass.
            lock (RecognitionInProgressObject)
            {
                if (RecognitionInProgress)
                {
                    return new NoActionResult();
                }
                RecognitionInProgress = true;
            }

            // The wait text uses the singular form for exactly one real file and the plural
            // otherwise; the window cannot be cancelled, and the action returns null on success.
            result = await dialogs.NewWaitWindow()
                .SetWaitText($"Загрузка {(Files.Count(x => x.File != null) == 1 ? "файла" : "файлов")}")
                .SetUncancelable(true)
                .SetAction(async token =>
                {
                    await documentRecognitionManager.StartRecognition(Files.ToArray(), documentType, token);
                    return null;
                }).ShowAsync();
            
            // A non-null result means the upload did not finish normally, so the flag is cleared
            // to allow another try; after a successful upload it stays set and later taps do
            // nothing.
            if (result != null)
            {
                lock (RecognitionInProgressObject)
                {
                    RecognitionInProgress = false;
                }
                return result;
            }

            documentUpdatedMarker.SetUpdated();
            // When abonentState still needs the first-recognition hint, it is recorded as shown
            // before the alert appears, and both the alert's button and dismissing it close the
            // screen.
            if (!abonentState.NeedShowFirstRecognitionInformation())
            {
                return Close();    
            }
            
            abonentState.SaveFirstRecognitionInformationShowed();
            return await dialogs.NewAlert()
                .SetTitle("Документ распознаётся")
                .SetMessage("Обычно это занимает 5\u00A0минут. Когда всё будет готово, вам придёт push-уведомление. За\u00A0статусом можно следить в\u00A0списке документов.")
                .SetMainButton(new ButtonForAlert("Закрыть", () => new CloseScreenActionResult()), false)
                .SetOnDissmissAction(() => new CloseScreenActionResult())
                .SetHideCancelButton(true)
                .ShowAsync();
        }

        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
        {
            // Images load when Init asked for them or the stored result is Success, and only if
            // the recognized document has image info.
            if ((LoadingOldImagesInProgress || recognitionResult == MobileDocumentRecognitionResultState.Success) &&
                recognizedDocument?.Info?.Images != null)
            {
                LoadingOldImagesInProgress = true; 
                // A missing token becomes CancellationToken.None, so the download cannot be
                // cancelled from here.
                var ct = cancelation ?? CancellationToken.None;
                // A temporary Document carrying only the id and the image list is built for the
                // cache manager.
                var oldImages = await documentPreviewCacheManager.GetOrDownloadAndCacheDocumentAttachedImages(
                    new Document {Id = recognizedDocument.Id, 
                        DocumentImages = recognizedDocument?.Info?.Images.ToList()},
                    ct);

                // The downloaded images replace Files entirely, so any earlier items, including
                // the stub, are dropped; the flag is cleared only after this succeeds.
                Files = oldImages.Select(x => new DocumentRecognitionItem(FileAttachResult.Success(x.Stream, x.FileName))).ToList();
                LoadingOldImagesInProgress = false;
            }
            
            return new NoActionResult();
        }
        #endregion


    }
}
