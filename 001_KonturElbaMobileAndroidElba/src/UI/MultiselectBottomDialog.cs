/*
 * A bottom-sheet DialogFragment for attaching images and files. A RecyclerView adapter lists
 * recent images from the cache and reports the selection back, which relabels the gallery and file
 * buttons. With a selection, the gallery button sends the selected images, compressed unless
 * GalleryHighQuality is set, and the file button sends them rotated and re-encoded only. Without a
 * selection, those buttons and the optional camera entry open the matching picker of the attach
 * service. The work runs on the thread pool behind an uncancelable wait window. The caller must
 * use the service constructor and register the listener before Show; OnCreateView, OnViewCreated
 * and OnStart then bind, wire and place the sheet in that order.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using static System.Linq.Enumerable;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    /// <summary>
    /// Bottom sheet with recent images, camera, gallery and file actions; every path the user takes
    /// ends in Dismiss followed by one call to the attach listener.
    /// </summary>
    public class MultiselectBottomDialog: DialogFragment
    {
        private readonly IFilesAttachService filesAttachService;
        private readonly ImagesMultiselectOptions options;
        private readonly ILog log;
        private readonly IDialogs dialogs;
        
        private RecyclerView recyclerView;
        private View galleryButton;
        private View cloudButton;
        private View cancelButton;
        private TextView galleryText;
        private TextView cloudText;

        /// <summary>
        /// Holds one listener; AddOnAttachListener replaces it rather than adding another.
        /// </summary>
        private Action<FileAttachResult[]> fileAttachListener;

        /// <summary>
        /// Set by the adapter callback; decides whether the gallery and file buttons send the
        /// selection or open a picker.
        /// </summary>
        private bool anySelected;
        private UriWithCustomFileName[] selectedPaths;

        private MultiselectBottomDialogAdapter adapter;
        private readonly ImagesCache cache;

        public MultiselectBottomDialog(ImagesCache cache, IFilesAttachService filesAttachService, ImagesMultiselectOptions options, ILog log, IDialogs dialogs)
        {
            this.filesAttachService = filesAttachService;
            this.options = options;
            this.log = log;
            this.dialogs = dialogs;
            this.cache = cache;
        }

        /// <summary>
        /// Used by the system when it re-creates the sheet with its activity; such a sheet has no services
        /// or listener, so it closes itself in OnCreate.
        /// </summary>
        public MultiselectBottomDialog()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // SetStyle has to be applied before the dialog is created, which is why it happens in
            // OnCreate.
            SetStyle(StyleNoTitle, Resource.Style.MultiselectBottomDialog);
            if (options == null)
                Dismiss();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Window features must be requested before content is set on the dialog.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            // attachToRoot is false because the fragment attaches the returned view itself.
            var rootView = inflater.Inflate(Resource.Layout.multiselect_dialog_layout, container, false);

            recyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.dialog_list);
            galleryButton = rootView.FindViewById(Resource.Id.gallery_button);
            cloudButton = rootView.FindViewById(Resource.Id.cloud_button);
            cancelButton = rootView.FindViewById(Resource.Id.cancel_button);
            galleryText = rootView.FindViewById<TextView>(Resource.Id.gallery_text);
            cloudText = rootView.FindViewById<TextView>(Resource.Id.cloud_text);

            return rootView;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            galleryButton.AddClickRippleAnimation(Context);
            cloudButton.AddClickRippleAnimation(Context);
            cancelButton.AddClickRippleAnimation(Context);

            // The options decide which of the two picker buttons appear.
            cloudButton.Visibility = options.Files.ToVisible();
            galleryButton.Visibility = options.Gallery.ToVisible();
            
            galleryButton.Click += (_, __) => OnGalleryClicked();
            cloudButton.Click += (_, __) => OnFileClicked();
            cancelButton.Click += (_, __) => OnCancel();

            // The camera action is passed only when options.Camera is set, and null otherwise.
            adapter = new MultiselectBottomDialogAdapter(view.Context, SelectedFilesChanged, cache, log, options.Camera ? OnClickCamera : null as Action);
            recyclerView.SetAdapter(adapter);
            recyclerView.SetLayoutManager(new BaseLinearLayoutManager(Context, true, null));
        }
        
        public override void OnStart()
        {
            base.OnStart();
            var window = Dialog.Window;
            // A touch outside or Back cancels the dialog, and the cancel listener sends it through
            // OnCancel, so the caller still gets an empty result.
            Dialog.SetCanceledOnTouchOutside(true);
            Dialog.SetOnCancelListener(new CancelListener(OnCancel));

            var attributes = window.Attributes;
            // Full width, content height and bottom gravity make the dialog sit as a sheet; the
            // attributes are assigned back so the window applies them.
            attributes.Width = ViewGroup.LayoutParams.MatchParent;
            attributes.Height = ViewGroup.LayoutParams.WrapContent;
            attributes.Gravity = GravityFlags.Bottom;
            window.Attributes = attributes;
        }

        public void AddOnAttachListener(Action<FileAttachResult[]> attachListener)
        {
            fileAttachListener = attachListener;
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be handed to the Java dialog as a listener
        /// interface.
        /// </summary>
        private class CancelListener: Java.Lang.Object, IDialogInterfaceOnCancelListener
        {
            private readonly Action onCancel;

            public CancelListener(Action onCancel)
            {
                this.onCancel = onCancel;
            }

            public void OnCancel(IDialogInterface dialog)
            {
                onCancel?.Invoke();
            }
        }

        /// <summary>
        /// The fixed tag identifies this fragment in the fragment manager.
        /// </summary>
        public void Show(FragmentManager fragmentManager) => Show(fragmentManager, "MultiselectBottomDialog");
        
        private void SelectedFilesChanged(UriWithCustomFileName[] paths)
        {
            selectedPaths = paths;
            // A null selection counts as zero.
            var selectedCount = paths?.Length ?? 0;
            anySelected = selectedCount > 0;
            InvalidateButtonNames(selectedCount);
        }

        private void InvalidateButtonNames(int selectedCount)
        {
            if (selectedCount == 0) {
                galleryText.Text = "Галерея";
                cloudText.Text = "Файл";
            } else {
                // E.g. 3 selected gives "Прикрепить 3 фото" and "Прикрепить как файлы"; 1 selected
                // gives "файл".
                galleryText.Text = $"Прикрепить {selectedCount} фото";
                cloudText.Text = "Прикрепить как " + (selectedCount == 1 ? "файл" : "файлы");
            }
        }

        private async void OnClickCamera()
        {
            // The camera flow runs off the UI thread while an uncancelable wait window stays open
            // until it ends.
            var task = Task.Run(async () => { await DoClickCamera(); });
            await OpenWaitWindows(task);
        }

        private async void OnFileClicked()
        {
            // Selected images go out uncompressed here; GetRotateIfImage only rotates and
            // re-encodes them.
            if (anySelected)
            {
                await SendSelectedImagesAndDismiss(compress: false);
                return;
            }
            var task = Task.Run(async () => { await DoAttachFile(); });
            await OpenWaitWindows(task);
        }

        private async void OnGalleryClicked()
        {
            if (anySelected)
            {
                // Selected images are compressed unless high quality is requested for the gallery.
                await SendSelectedImagesAndDismiss(compress: !options.GalleryHighQuality);
                return;
            }
            var task = Task.Run(async () => { await DoAttachImage(); });
            await OpenWaitWindows(task);
        }
        
        private void OnCancel()
        {
            Dismiss();
            // An empty array tells the listener the user cancelled.
            fileAttachListener?.Invoke(new FileAttachResult[0]);
        }

        private async Task OpenWaitWindows(Task withAction)
        {
            // The task is already running; the wait window's action only awaits it, and the window
            // cannot be dismissed before it finishes.
            await dialogs.NewWaitWindow().SetAction(async () => await withAction).SetUncancelable(true).ShowAsync();
        }

        private async Task SendSelectedImagesAndDismiss(bool compress)
        {
            var task = Task.Run(async () => { await DoSendSelectedImageAndDismiss(compress); });
            await OpenWaitWindows(task);
        }

        private async Task DoClickCamera()
        {
            var fileResult = await filesAttachService.AttachCameraPhoto();
            
            Dismiss();
            fileAttachListener?.Invoke(new [] { fileResult });
        }
        
        private async Task DoAttachFile()
        {
            var fileResult = await filesAttachService.AttachFile(options.FileTypes);
            
            Dismiss();
            fileAttachListener?.Invoke(new [] { fileResult });
        }

        private async Task DoAttachImage()
        {
            var filesResults = await filesAttachService.AttachImage();
            var imageResult = await Task.Run(async () =>
            {
                // Only a successful pick is compressed; a failed result passes through unchanged.
                if (filesResults.IsSuccess) return options.GalleryHighQuality ? filesResults : await CompressImage(filesResults);
                return filesResults;
            });
            Dismiss();
            fileAttachListener?.Invoke(new [] { imageResult });
        }

        private async Task DoSendSelectedImageAndDismiss(bool compress)
        {
            var selectedImages = await Task.Run(() =>
            {
                // No selection gives an empty array, and entries whose read from the cache did not
                // succeed are dropped.
                var fileSelectResults = selectedPaths.EmptyIfNull()
                    .Select(CreateFileResult)
                    .Where(x => x.IsSuccess);

                // Waiting on each .Result blocks only this worker thread, not the UI thread, and
                // handles the files one after another.
                return compress
                    ? fileSelectResults.Select(CompressImage).Select(x => x.Result).ToArray()
                    : fileSelectResults.Select(GetRotateIfImage).Select(x => x.Result).ToArray();
            });
            
            Dismiss();
            fileAttachListener?.Invoke(selectedImages);
        }

        private FileAttachResult CreateFileResult(UriWithCustomFileName file)
        {
            // The bytes come from the image cache by Uri, while the file name chosen in the
            // adapter is kept.
            return FileAttachResult.Success(cache.GetImageRawBytes(file.Uri), file.Filename);
        }
        
        /// <summary>
        /// Non-images are returned unchanged. Images are rotated, passed through
        /// CompressByLargeEdge with 900 and encoded as JPEG at quality 80. The memory stream is
        /// handed to the result and not disposed here.
        /// </summary>
        private async Task<FileAttachResult> CompressImage(FileAttachResult image)
        {
            if (!StringHelpers.FileNameIsImage(image.FileName)) return image;
            using (var rotatedImage = image.Bytes.RotateImage())
            {
                using (var scaled = rotatedImage.CompressByLargeEdge(900))
                {
                    var memoryStream = new System.IO.MemoryStream();
                    await scaled.CompressAsync(Android.Graphics.Bitmap.CompressFormat.Jpeg, 80, memoryStream);

                    return FileAttachResult.Success(memoryStream, ChangeExtensionToJpeg(image.FileName));
                }
            }
        }

        private async Task<FileAttachResult> GetRotateIfImage(FileAttachResult file)
        {
            if (!StringHelpers.FileNameIsImage(file.FileName)) return file;
            using (var rotatedImage = file.Bytes.RotateImage())
            {
                var memoryStream = new System.IO.MemoryStream();
                // Quality 90, higher than the 80 used on the compress path, since this path is
                // meant to keep the original size.
                await rotatedImage.CompressAsync(Android.Graphics.Bitmap.CompressFormat.Jpeg, 90, memoryStream);
                return FileAttachResult.Success(memoryStream, ChangeExtensionToJpeg(file.FileName));
            }
        }

        private string ChangeExtensionToJpeg(string originalFileName)
        {
            var originalExtension = StringHelpers.GetFileExtension(originalFileName);
            // Cuts the extension's length off the end and appends "jpg"; e.g. if GetFileExtension
            // returns "png" for "scan.png", the result is "scan.jpg".
            return originalFileName.Substring(0, originalFileName.Length - originalExtension.Length) + "jpg";
        }
    }
}
