/*
 * Sends document files for recognition, keeps local copies and tracking records for each
 * recognition, and removes them when the recognition is cancelled or completed. StartRecognition
 * uploads the files and gets back a recognition id. It then writes each file under a path built
 * from that id and saves two records keyed by it: a RecognizedDocument with status, and a
 * RecognizedDocumentFile with the file names. The listing methods, GetFiles and DeleteLocalData
 * all rebuild file paths from that id and those stored names through GetFilePath. Cancel and
 * Complete push a server command first and then clear the local state.
 */
namespace Kontur.Elba.Mobile.Core.DomainModel
{
    using Analytics;

    using Api.Documents;

    using Business.Documents;
    using Business.DocumentsRecognition;
    using Business.Helpers;

    using DomainModel.Documents;

    using Files;

    using Helpers;

    using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
    using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

    using Storage;

    using Synchronization;
    using Synchronization.Commands;

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class DocumentRecognitionManager : IDocumentRecognitionManager
    {
        private readonly IOrganizationScope OrganizationScope;

        private readonly IBackgroundTask BackgroundTask;

        private readonly IFilesService FilesService;

        private readonly DocumentUpdatedMarker DocumentUpdatedMarker;

        private readonly IDocumentRecognitionApi DocumentRecognitionApi;

        private readonly IServer Server;

        private readonly OrganizationAnalytics organizationAnalytics;

        /// <summary>
        /// Relative folder prefix inside app-private storage; every preview copy lives under it, so
        /// GetFilePath is the only place that should build these paths.
        /// </summary>
        private const string BasePath = "recognition_preview/";

        public DocumentRecognitionManager(IOrganizationScope organizationScope, IBackgroundTask backgroundTask, IFilesService filesService, DocumentUpdatedMarker documentUpdatedMarker, IDocumentRecognitionApi documentRecognitionApi, IServer server, OrganizationAnalytics organizationAnalytics)
        {
            this.OrganizationScope = organizationScope;
            this.BackgroundTask = backgroundTask;
            this.FilesService = filesService;
            this.DocumentUpdatedMarker = documentUpdatedMarker;
            this.DocumentRecognitionApi = documentRecognitionApi;
            this.Server = server;
            this.organizationAnalytics = organizationAnalytics;
        }

        public async Task StartRecognition(DocumentRecognitionItem[] documents, MobileDocumentType documentType, CancellationToken cancellationToken)
        {
            // Declared outside the using block so the id returned by the upload is still available
            // after the background registration is disposed.
            Guid recognitionDataId;

            // Only the analytics event and the upload run while the background task is registered;
            // the local writes and saves below happen after disposal.
            using (this.BackgroundTask.Register())
            {
                // Entries without a File are skipped, and the loop below applies the same filter,
                // so the uploaded files and the stored names describe the same set.
                var files = documents
                    .Where(x => x.File != null)
                    .Select(x => x.File)
                    .ToArray();

                this.organizationAnalytics.SendEvent("Recognition Start", files.Length.ToString());

                // The returned id keys both local records and every file path; if this call
                // throws, nothing is written locally.
                recognitionDataId = await this.DocumentRecognitionApi
                    .StartRecognition(files, documentType, cancellationToken);
            }

            // Holds the original file names, not the cleaned ones, because GetFilePath cleans the
            // name again each time a path is built.
            var newFiles = new List<string>();
            foreach (var document in documents.Where(x => x.File != null))
            {
                var fileName = document.File.FileName;
                newFiles.Add(fileName);
                var path = GetFilePath(recognitionDataId, fileName);
                using (var stream = FilesService.Create(path, FileStorageMode.AppPrivate))
                {
                    stream.Write(document.File.Bytes, 0, document.File.Bytes.Length);
                }
            }

            // LocalUpdated is the first sort key in both GetTasks overloads, so a freshly started
            // recognition lists first.
            OrganizationScope.Save(new RecognizedDocument
            {
                LocalUpdated = DateTimeHelpers.Now.Ticks,
                Id = recognitionDataId,
                Info = new MobileDocumentRecognitionInfo
                {
                    UiState = MobileDocumentRecognitionUiState.InProgress,
                    DocumentType = documentType
                }
            });

            // Shares its Id with the RecognizedDocument above; GetFilesList and DeleteLocalData
            // find the stored names through it.
            OrganizationScope.Save(new RecognizedDocumentFile
            {
                Id = recognitionDataId,
                Files = newFiles
            });

            this.DocumentUpdatedMarker.SetUpdated();
        }

        public void Cancel(Guid recognitionDataId)
        {
            // The server command is pushed before the local cleanup and does not depend on whether
            // local data exists.
            Server.Push(new CancelRecognitionCommand(recognitionDataId));
            DeleteLocalData(recognitionDataId);
        }

        public void Complete(Guid recognitionDataId)
        {
            Server.Push(new CompleteRecognitionCommand(recognitionDataId));
            DeleteLocalData(recognitionDataId);
        }

        /// <summary>
        /// Does nothing unless a RecognizedDocument exists for the id. The file record is deleted
        /// last because GetFilesList reads the names from it, and deleting it first would leave the
        /// copies on disk.
        /// </summary>
        private void DeleteLocalData(Guid recognitionDataId)
        {
            var recognizedDocument = OrganizationScope.GetByIdOrDefault<RecognizedDocument>(recognitionDataId);

            if (recognizedDocument != null)
            {
                OrganizationScope.Delete(recognizedDocument);
                DocumentUpdatedMarker.SetUpdated();

                var files = GetFilesList(recognitionDataId);
                foreach (var file in files)
                {
                    var path = GetFilePath(recognizedDocument.Id, file);
                    // The existence check means a copy that is already missing is skipped rather
                    // than passed to Delete.
                    if (FilesService.Exist(path, FileStorageMode.AppPrivate))
                    {
                        FilesService.Delete(path, FileStorageMode.AppPrivate);
                    }
                }

                var recognizedDocumentFile = OrganizationScope.GetByIdOrDefault<RecognizedDocumentFile>(recognitionDataId);

                if (recognizedDocumentFile != null)
                {
                    OrganizationScope.Delete(recognizedDocumentFile);
                }
            }
        }

        /// <summary>
        /// Returns an empty array when no RecognizedDocumentFile exists, so callers can enumerate
        /// the result without a null check.
        /// </summary>
        private IEnumerable<String> GetFilesList(Guid recognitionDataId)
        {
            var recognizedDocument = OrganizationScope.GetByIdOrDefault<RecognizedDocumentFile>(recognitionDataId);
            if (recognizedDocument != null)
            {
                return recognizedDocument.Files;
            }

            return new string[]{};
        }

        /// <summary>
        /// Results follow the order of fileNames. A found file is read fully into a MemoryStream
        /// that outlives the closed file stream, while a missing file yields a Fail result with
        /// FileName set so the caller can match it.
        /// </summary>
        public FileAttachResult[] GetFiles(Guid id, IEnumerable<string> fileNames)
        {
            var result = new List<FileAttachResult>();
            foreach (var fileName in fileNames)
            {
                var path = GetFilePath(id, fileName);
                if (FilesService.Exist(path, FileStorageMode.AppPrivate))
                {
                    using (var fileStream = FilesService.Open(path, FileStorageMode.AppPrivate))
                    {
                        result.Add(FileAttachResult.Success(new MemoryStream(fileStream.ReadToEnd()), fileName));
                    }
                }
                else
                {
                    var failResult = FileAttachResult.Fail("Файл не найден");
                    failResult.FileName = fileName;
                    result.Add(failResult);
                }
            }

            return result.ToArray();
        }

        public bool HaveTasks()
        {
            return OrganizationScope.Select<RecognizedDocument>().Any();
        }

        /// <summary>
        /// Records are materialized with ToArray before filtering. The search is a case-insensitive
        /// prefix match on the standard title: "inv" matches "Invoice 12" but not "New invoice".
        /// </summary>
        public IEnumerable<DocumentViewData> GetTasks(string searchText)
        {
            var recognizedDocuments = OrganizationScope.Select<RecognizedDocument>().ToArray().AsEnumerable();
            if (searchText.IsFilled())
            {
                var searchTextLowerInvariant = searchText.ToLowerInvariant();

                recognizedDocuments = recognizedDocuments.Where(
                    x => x.GetStandardTitle().ToLowerInvariant().StartsWith(searchTextLowerInvariant));
            }

            // Sorted by newest LocalUpdated, then higher RemoteRevision, then UiState ascending.
            // The Select is deferred, so GetFilesList runs per item only when the result is
            // enumerated. HighlightedText normalises the search text: " Акт  ё " becomes ["акт",
            // "е"] after trim, lowercasing, ё to е and collapsing the double space.
            var tasks = recognizedDocuments
                .OrderByDescending(x => x.LocalUpdated)
                .ThenByDescending(x => x.RemoteRevision)
                .ThenBy(x => x.Info.UiState)
                .Select(x => new DocumentViewData
                {
                    IsRecognitionItem = true,
                    RecognitionData = x,
                    RecognitionTitle = x.GetStandardTitle(),
                    Files = GetFilesList(x.Id).ToArray(),
                    HighlightedText = searchText.TrimSafe()
                        .ToLowerInvariant()
                        .Replace("ё", "е")
                        .Replace("  ", " ")
                        .Split(' ')
                });

            return tasks;
        }

        /// <summary>
        /// Any period or contractor filter returns no recognition items, so these items appear only
        /// when neither is set.
        /// </summary>
        public IEnumerable<DocumentViewData> GetTasks(DocumentListFilterData filterData)
        {
            if (filterData.Period != null)
            {
                return new DocumentViewData[0];
            }

            if (filterData.Contractor != null)
            {
                return new DocumentViewData[0];
            }

            var recognizedDocuments = OrganizationScope.Select<RecognizedDocument>().ToArray().AsEnumerable();

            if (filterData.Type.HasValue)
            {
                // A single filter type can map to several document types; an item is kept when its
                // recognized type is among them.
                var types = Business.Documents.FilterDocumentTypeHelper.MapToTypes(filterData.Type.Value);
                recognizedDocuments = recognizedDocuments.Where(x => types.Contains(x.GetRecognizedDocumentType()));
            }

            var tasks = recognizedDocuments
                .OrderByDescending(x => x.LocalUpdated)
                .ThenByDescending(x => x.RemoteRevision)
                .ThenBy(x => x.Info.UiState)
                .Select(x => new DocumentViewData
                {
                    IsRecognitionItem = true,
                    RecognitionData = x,
                    RecognitionTitle = x.GetStandardTitle(),
                    Files = GetFilesList(x.Id).ToArray(),
                    HighlightedText = new string[]{},
                });

            return tasks;
        }

        /// <summary>
        /// For example, an id G and the file "scan.jpg" give "recognition_preview/G_scan.jpg" when
        /// cleaning leaves the name unchanged; the id prefix keeps copies from different
        /// recognitions apart.
        /// </summary>
        private static string GetFilePath(Guid recognitionId, string fileName)
        {
            var clearFileName = $"{recognitionId}_{FileHelpers.ClearFileName(fileName)}";
            var path = BasePath + clearFileName;
            return path;
        }
    }
}
