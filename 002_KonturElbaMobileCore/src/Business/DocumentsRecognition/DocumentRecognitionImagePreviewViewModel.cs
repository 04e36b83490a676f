/*
 * Shows a single file stream as a modal image preview. Init wraps the stream in a one-element
 * array, which pagination returns whole, with empty paginator text. Delete asks for confirmation;
 * confirming sets a flag and closes the page. Output then returns that flag, so the caller learns
 * whether the file should be removed.
 */
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Business.DocumentsRecognition
{
    public class DocumentRecognitionImagePreviewViewModel : ElbaViewModel, IImagesPreviewModel, IInitableModel<DocumentRecognitionImagePreviewViewModel.InitData>, IModalPage
    {
        private readonly Dialogs dialogs;
        /// <summary>
        /// Set only by the confirm button in Delete; cancelling leaves it false.
        /// </summary>
        private bool NeedDelete = false;
        private MobilePlatform platform;

        public bool CanDelete { get; private set; }

        public DocumentRecognitionImagePreviewViewModel(Dialogs dialogs, ICurrentPlatformDetector currentPlatformDetector)
        {
            this.dialogs = dialogs;
            Loaded = true;
            StartImageIndex = 0;
            platform = currentPlatformDetector.GetPlatform();
        }

        /// <summary>
        /// startIndex and count are ignored; the whole array is returned, and it is null before
        /// Init.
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

        public void Init(InitData data)
        {
            ImagesStreams = new[] { data.FileStream };
            CanDelete = data.CanDelete;
        }

        public async Task<IActionResult> Delete()
        {
            return await dialogs.NewAlert()
                .SetTitle("Удалить файл?")
                .SetMainButton(new ButtonForAlert("Удалить", () =>
                {
                    NeedDelete = true;
                    return ElbaViewModel.Close();
                }), platform == MobilePlatform.Ios)
                .SetHideButton(new ButtonForAlert("Отменить"), false)
                .AsMenuWhenIos(true, true)
                .ShowAsync();
        }

        /// <summary>
        /// Returns the boxed NeedDelete value.
        /// </summary>
        public object Output()
        {
            return NeedDelete;
        }

        public class InitData
        {
            public Stream FileStream { get; set; }

            public bool CanDelete { get; set; }
        }
    }
}
