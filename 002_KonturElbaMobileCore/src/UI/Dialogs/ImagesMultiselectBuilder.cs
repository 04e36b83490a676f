/*
 * Sets up a picker for camera, gallery and files through toggles, then shows it through
 * IImagesMultiselect with a callback that receives the attach results. All three WithAction
 * overloads reduce their callback to one field typed Func<FileAttachResult[], IActionResult>, and
 * each options object is built fresh from the current fields on every show. Show and ShowAsync
 * require that field to be set. AttachFilesAsync instead returns the results as a task.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.Dialogs
{
    public class ImagesMultiselectBuilder
    {
        /// <summary>
        /// Without any With call, all three sources are on and the files list allows images, PDF
        /// and Doc.
        /// </summary>
        private bool showCamera = true;
        private bool showFiles = true;
        private bool showGallery = true;
        private bool galleryHighQuality;
        private FileAttachFileType[] fileTypes = 
        {
            FileAttachFileType.Images,
            FileAttachFileType.Pdf,
            FileAttachFileType.Doc
        };

        private Func<FileAttachResult[], IActionResult> action;

        private readonly IImagesMultiselect imagesMultiselect;

        public ImagesMultiselectBuilder(IImagesMultiselect imagesMultiselect)
        {
            this.imagesMultiselect = imagesMultiselect;
        }

        public ImagesMultiselectBuilder WithCamera(bool value)
        {
            this.showCamera = value;
            return this;
        }

        /// <summary>
        /// The params array replaces the default types, so WithFiles(true) with no types stores an
        /// empty array.
        /// </summary>
        public ImagesMultiselectBuilder WithFiles(bool value, params FileAttachFileType[] fileTypes)
        {
            this.showFiles = value;
            this.fileTypes = fileTypes;
            return this;
        }

        public ImagesMultiselectBuilder WithGallery(bool value, bool highQuality = false)
        {
            this.showGallery = value;
            galleryHighQuality = highQuality;
            return this;
        }

        public ImagesMultiselectBuilder WithAction(Func<FileAttachResult[], IActionResult> callback)
        {
            this.action = callback;
            return this;
        }
        public ImagesMultiselectBuilder WithAction(Action<FileAttachResult[]> callback)
        {
            // A null callback is tolerated and still yields NoActionResult.Instance.
            this.action = (results) =>
            {
                callback?.Invoke(results);
                return NoActionResult.Instance;
            };
            return this;
        }

        public ImagesMultiselectBuilder WithAction(Func<FileAttachResult[], Task<IActionResult>> actionResult)
        {
            this.action = (results) =>
            {
                // Blocks on Result until the async callback's task finishes. If the delegate is
                // null, the null-conditional operator short-circuits and the action returns null.
                return actionResult?.Invoke(results)
                    .Result;
            };
            return this;
        }

        public void Show()
        {
            EnsureCallbackSet();
            imagesMultiselect.Show(action, getImagesMultiselectOptions());
        }

        /// <summary>
        /// Called on every show, so a toggle changed after one show counts for the next.
        /// </summary>
        private ImagesMultiselectOptions getImagesMultiselectOptions()
        {
            return new ImagesMultiselectOptions()
            {
                Files = showFiles,
                FileTypes = fileTypes,
                Camera = showCamera,
                Gallery = showGallery,
                GalleryHighQuality = this.galleryHighQuality
            };
        }

        public Task<IActionResult> ShowAsync()
        {
            EnsureCallbackSet();
            return imagesMultiselect.ShowAsync(action, getImagesMultiselectOptions());
        }
        
        /// <summary>
        /// Ignores the stored action and skips EnsureCallbackSet. The task completes only when the
        /// picker calls back.
        /// </summary>
        public Task<FileAttachResult[]> AttachFilesAsync()
        {
            var tcs = new TaskCompletionSource<FileAttachResult[]>();
            imagesMultiselect.Show((res) =>
            {
                tcs.SetResult(res);
                return NoActionResult.Instance;
            }, getImagesMultiselectOptions());
            return tcs.Task;
        }
        
        private void EnsureCallbackSet()
        {
            if (action == null)
                throw new OperationCanceledException("You should set action callback");
        }
    }

    /// <summary>
    /// A plain carrier of the builder's toggles, handed to IImagesMultiselect.
    /// </summary>
    public class ImagesMultiselectOptions
    {
        public bool Files { get; set; } 
        public bool Gallery { get; set; }
        public bool GalleryHighQuality { get; set; }
        public bool Camera { get; set; }
        public FileAttachFileType[] FileTypes { get; set; }
    }
}
