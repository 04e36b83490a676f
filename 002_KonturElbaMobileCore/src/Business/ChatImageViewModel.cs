/*
 * Shows one image file from app-private storage as a single-page preview. Init reads the whole
 * file into memory and exposes it as a one-element stream array, which PaginateBucket returns
 * whatever range is asked for. ShareDocument opens the same path again. Init must run before the
 * other members, since ImagesStreams and the path are unset until then.
 */
using System.IO;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business
{
    public class ChatImageViewModel : ElbaViewModel, IImagesPreviewModel, IInitableModel<string>
    {
        private readonly IFilesService filesService;
        /// <summary>
        /// Kept only so ShareDocument can open the same file that Init read.
        /// </summary>
        private string FilePath;

        public ChatImageViewModel(IFilesService filesService)
        {
            this.filesService = filesService;
            Loaded = true;
            StartImageIndex = 0;
        }

        /// <summary>
        /// startIndex and count are ignored, so every call returns the same array.
        /// </summary>
        public Task<Stream[]> PaginateBucket(int startIndex, int count)
        {
            return Task.FromResult(ImagesStreams);
        }

        public Stream[] ImagesStreams { get; private set; }

        public bool Loaded { get; private set; }

        public int StartImageIndex { get; private set; }

        public string GetPaginatorText(int currentPage)
        {
            return string.Empty;
        }

        public void Init(string filePath)
        {
            FilePath = filePath;
            byte[] bytes;
            using (var stream = filesService.Open(filePath, FileStorageMode.AppPrivate))
                bytes = stream.ReadToEnd();
            ImagesStreams = new Stream[] { new MemoryStream(bytes) };
        }

        public IActionResult ShareDocument()
        {
            return new OpenFileActionResult(FilePath);
        }
    }
}
