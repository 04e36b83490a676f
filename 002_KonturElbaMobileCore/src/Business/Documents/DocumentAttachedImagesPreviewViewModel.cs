/*
 * Serves a pageable preview of server file streams in which the user can mark images as deleted.
 * Init stores the input and resets the deleted-id set, and the listing members filter Streams
 * through that set, so visible indexes shift after each deletion. DeleteImage confirms through a
 * dialog and records the file id, and Output hands the accumulated ids back, or null when nothing
 * was deleted. The null checks on data return empty results before Init, which sets both fields
 * together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentAttachedImagesPreviewViewModel
        : ElbaViewModel, IImagesPreviewModel, IInitableModel<DocumentAttachedImagesPreviewViewModel.InputData>, IModalPage
    {
        /// <summary>
        /// Ids of files removed on this screen; filtering by it, instead of altering Streams,
        /// leaves the input array intact so Output reports only the removals.
        /// </summary>
        private HashSet<Guid> deletedFilesIds;
        private readonly IDialogs dialogs;
        private InputData data;

        public override string Title => string.Empty;

        public DocumentAttachedImagesPreviewViewModel(IDialogs dialogs)
        {
            this.dialogs = dialogs;
        }

        /// <summary>
        /// Pages over the visible streams only: with streams A, B, C and B deleted, startIndex 1
        /// and count 5 yields just C.
        /// </summary>
        public Task<Stream[]> PaginateBucket(int startIndex, int count)
        {
            if (data?.Streams == null)
            {
                return new Stream[0].AsTask();
            }

            return data.Streams
                       .Where(it => !deletedFilesIds.Contains(it.ServerFileId))
                       .Skip(startIndex)
                       .Take(count)
                       .Select(x => x.Stream)
                       .ToArray()
                       .AsTask();
        }

        public Stream[] ImagesStreams
        {
            get
            {
                if (data?.Streams == null)
                {
                    return new Stream[0];
                }

                return data.Streams.Where(it => !deletedFilesIds.Contains(it.ServerFileId))
                           .Select(x => x.Stream).ToArray();
            }
        }

        /// <summary>
        /// Maps an index in the filtered list back to a file id, so it matches the positions seen
        /// through PaginateBucket and ImagesStreams; an index out of range yields Guid.Empty.
        /// </summary>
        private Guid GetFileIdByStreamIndex(int index)
        {
            if (data?.Streams == null)
            {
                return Guid.Empty;
            }

            ServerFileStream[] arr = data.Streams.Where(it => !deletedFilesIds.Contains(it.ServerFileId)).ToArray();
            if (index < 0 || index > arr.Length - 1)
            {
                return Guid.Empty;
            }

            return arr[index].ServerFileId;
        }

        /// <summary>
        /// Searches the full Streams array, deleted entries included, and falls back to 0 when the
        /// id is null or absent or data is missing.
        /// </summary>
        private int GetFileIndexByStreamId(Guid? id)
        {
            if (id == null || data?.Streams == null)
            {
                return 0;
            }

            for (int i = 0; i < data.Streams.Length; i++)
            {
                if (data.Streams[i].ServerFileId == id)
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Always true, since all streams arrive at once through Init.
        /// </summary>
        public bool Loaded => true;

        public int StartImageIndex
        {
            get
            {
                return GetFileIndexByStreamId(data?.StartImageId);
            }
        }

        /// <summary>
        /// Page numbers come in zero-based and go out one-based: currentPage 0 with three remaining
        /// images gives 1 followed by 3.
        /// </summary>
        public string GetPaginatorText(int currentPage)
        {
            if (ImagesStreams.Length == 0)
            {
                return string.Empty;
            }

            return $"{currentPage + 1} из {ImagesStreams.Length}";
        }

        public void Init(InputData inputData)
        {
            data = inputData;
            // A fresh set for each Init discards deletions from any earlier input.
            deletedFilesIds = new HashSet<Guid>();
        }

        public async Task<IActionResult> DeleteImage(int index)
        {
            // The deletion runs inside the main button callback, so cancelling the alert leaves
            // the set unchanged.
            IActionResult res = await dialogs.NewAlert()
                                             .SetTitle("Удалить файл?")
                                             .AsMenuWhenIos()
                                             .SetMainButton(
                                                 new ButtonForAlert(
                                                     "Удалить",
                                                     () =>
                                                         {
                                                             deletedFilesIds.Add(GetFileIdByStreamIndex(index));
                                                             return new NoActionResult();
                                                         }))
                                             .ShowAsync();
            // Checked after the dialog completes: deleting the last remaining image closes the
            // screen in place of returning the dialog's result.
            return ImagesStreams.IsEmpty() ? new CloseScreenActionResult() : res;
        }

        public object Output()
        {
            // Null tells the caller nothing changed; otherwise the live set itself is returned.
            return deletedFilesIds.IsEmpty() ? null : deletedFilesIds;
        }

        public class InputData
        {
            public ServerFileStream[] Streams { get; set; }
            public Guid StartImageId { get; set; }
        }
    }
}
