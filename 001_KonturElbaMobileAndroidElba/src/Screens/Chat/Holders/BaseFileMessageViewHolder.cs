/*
 * Extends the shared chat row for file messages. A message whose image is available is shown as a
 * scaled, corner-rounded bitmap. Anything else is shown as a card with name, size and a
 * three-state loading indicator. Image work runs on a thread-pool task that takes its bitmap from
 * ImagesCache, rounds it through the subclass RoundImage and posts the result to the main looper.
 * A cancellation token source, swapped under a lock on each image bind, makes a task started for
 * an earlier bind drop its result. The rounding helpers size the picture from the screen width and
 * pick corner radii from the sticking type that the base Bind set earlier.
 */
namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat.Holders
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Android.Graphics;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Core.Chat;
    using Core.Chat.ChatData;
    using Core.Helpers;
    using Infrastructure;
    using Infrastructure.Binding;
    using UI;

    public abstract class BaseFileMessageViewHolder : BaseChatMessageViewHolder
    {
        /// <summary>
        /// Read both on the UI thread in IsLoadedImage and from the background task in
        /// BindImageAsync.
        /// </summary>
        protected readonly ImagesCache imagesCache;

        /// <summary>
        /// Replaced on every image bind; the previous source is cancelled first so its pending work
        /// gives up.
        /// </summary>
        private CancellationTokenSource tokenSource;

        protected BaseFileMessageViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected BaseFileMessageViewHolder(View itemView, ImagesCache imagesCache) : base(itemView)
        {
            this.imagesCache = imagesCache;
            
            fileLoadingState = ChatFileLoadingState.NotLoaded;
            fileName = itemView.FindViewById<TextView>(Resource.Id.file_name);
            fileSize = itemView.FindViewById<TextView>(Resource.Id.file_size);
            fileNotLoaded = itemView.FindViewById<ImageView>(Resource.Id.not_loaded_file);
            fileLoading = itemView.FindViewById<ProgressBar>(Resource.Id.file_loading);
            fileLoaded = itemView.FindViewById<ImageView>(Resource.Id.loaded_file);
            imageView = itemView.FindViewById<ImageView>(Resource.Id.image_view);
            fileMessageWrapper = itemView.FindViewById(Resource.Id.file_message_wrapper);
            tokenSource = new CancellationTokenSource();
            handler = new Handler(Looper.MainLooper);
            bindSync = new object();
        }

        protected override void Bind(ChatMessageView message)
        {
            var fileMessage = message as ChatFileView;
            if (fileMessage != null)
            {
                if (IsLoadedImage(fileMessage))
                {
                    // The lock keeps cancel, dispose and replace of the token source as one step,
                    // so two binds cannot interleave and leave an earlier token uncancelled.
                    lock (bindSync)
                    {
                        tokenSource?.Cancel();
                        tokenSource?.Dispose();
                        tokenSource = new CancellationTokenSource();
                        
                        fileMessageWrapper.Visibility = ViewStates.Gone;
                        imageView.Visibility = ViewStates.Visible;
                        
                        // The old bitmap is cleared only when the row switches to another message.
                        // Rebinding the same message keeps the current picture until the new one
                        // arrives. Because messageId starts as Guid.Empty, the first image bind
                        // always clears.
                        if (message.Id != messageId)
                        {
                            imageView.SetImageResource(0);
                        }
                    
                        messageId = message.Id;
                        var token = tokenSource.Token;
                        // The task is neither awaited nor stored, so cancelling its token is the
                        // only way to stop its result from being shown.
                        Task.Run(async () =>
                        {
                            await BindImageAsync(fileMessage, token);
                        });
                    }
                }
                else
                {
                    // Non-image files, or images not yet available, show the card instead; the
                    // image view is hidden here but not cleared.
                    fileMessageWrapper.Visibility = ViewStates.Visible;
                    imageView.Visibility = ViewStates.Gone;
                    fileName.Text = fileMessage.ChatFile.OriginalFileName;
                    fileSize.Text = ChatHelpers.FormatFileSize(fileMessage.ChatFile.FileSizeInBytes);
                    // The setter also switches the three indicator views.
                    LoadingState = fileMessage.LoadingState;
                }
            }
        }

        private async Task BindImageAsync(ChatFileView fileMessage, CancellationToken token)
        {
            var fullFilePath = ChatHelpers.GetFullFilePath(fileMessage);
            // The token lets a superseded bind stop the cache lookup. A null result shows nothing
            // and leaves the current image view content as it is.
            var image = await imagesCache.GetBigCompressedRoundedBitmap(fullFilePath, token);
            if (image == null)
            {
                return;
            }

            // Rounding runs on this background thread and reads CurrentStickingType, which the
            // base Bind set before the task started.
            var rounded = RoundImage(image);
            
            // Checked before posting so a bind that was already replaced does no UI work.
            if (token.IsCancellationRequested)
            {
                return;
            }
            
            // View updates must happen on the main thread, so the bitmap is handed to a handler
            // bound to the main looper.
            handler.Post(() =>
            {
                // Checked again because another Bind may cancel the token between the post and its
                // run on the main thread.
                if (token.IsCancellationRequested)
                {
                    return;
                }
                imageView.SetImageBitmap(rounded);    
            });
        }

        private bool IsLoadedImage(ChatFileView fileMessage)
        {
            var fullFilePath = ChatHelpers.GetFullFilePath(fileMessage);
            var isImageCached = imagesCache.ContainsImageRawBytes(fullFilePath) 
                                || imagesCache.ContainsBigCompressedBitmap(fullFilePath);
            // Only files flagged as images qualify. For example, an image in the NotLoaded state
            // whose raw bytes are already cached still returns true.
            return fileMessage.IsImage && (fileMessage.LoadingState == ChatFileLoadingState.Loaded || isImageCached);
        }

        public override void Unbind()
        {
            base.Unbind();
            fileName.Text = string.Empty;
            fileSize.Text = string.Empty;
            // Resets the indicator to NotLoaded so a recycled row starts from the not-loaded icon.
            LoadingState = ChatFileLoadingState.NotLoaded;
            imageView.SetImageResource(0);
        }

        private int WindowWidth => ItemView.Resources.DisplayMetrics.WidthPixels;

        /// <summary>
        /// Subclasses implement this with the user or technician helper below.
        /// </summary>
        protected abstract Bitmap RoundImage(Bitmap image);

        /// <summary>
        /// Scales the picture to a share of the screen width minus 60 dp of side margins: 0.75 for
        /// horizontal pictures, 0.5 otherwise. On a 1080 px screen where 60 dp is 180 px, a
        /// horizontal image gets (int)(900 * 0.75) = 675 px.
        /// </summary>
        protected Bitmap RoundBitmapUser(Bitmap bitmap)
        {
            var marginFromBothSides = IntegerHelpers.DpIntoPixels(30 * 2, ItemView.Context);
            var width = WindowWidth - marginFromBothSides;
            var percentage = BitmapHelpers.IsHorizontal(bitmap) ? 0.75 : 0.5;
            // The scaled copy is disposed once Round returns, so the bitmap handed back must be a
            // separate object.
            using (var bitmapScaled = BitmapHelpers.CompressByWidth(bitmap, (int)(width * percentage)))
            {
                var (defaultRadius, bottomZero) = GetRadiuses();
                // The corner radius is the first value from GetRadiuses plus 5 px. The second
                // value is passed for the corners where the bubble joins a neighbour.
                var radius = defaultRadius + 5;
                // Each joined side swaps corner arguments for the second radius; the technician
                // variant uses the mirrored positions. An unknown sticking type returns null.
                switch (CurrentStickingType)
                {
                    case ChatMessageStickingType.NotStrick:
                        return bitmapScaled.Round(radius, radius, radius, radius);
                    case ChatMessageStickingType.BottomStrick:
                        return bitmapScaled.Round(radius, radius, bottomZero, radius);
                    case ChatMessageStickingType.TopStrick:
                        return bitmapScaled.Round(radius, bottomZero, radius, radius);
                    case ChatMessageStickingType.TopBottomStrick:
                        return bitmapScaled.Round(radius, bottomZero, bottomZero, radius);
                    default:
                        return null;
                }
            }
        }

        protected Bitmap RoundBitmapTechnician(Bitmap bitmap)
        {
            // Reserves 108 dp for the avatar and margins, then uses 0.85 of the rest for
            // horizontal pictures and 0.55 otherwise. On a 1080 px screen where 108 dp is 324 px,
            // a vertical image gets (int)(756 * 0.55) = 415 px.
            var iconAndMarginsWidth = IntegerHelpers.DpIntoPixels(108, ItemView.Context);
            var width = WindowWidth - iconAndMarginsWidth;
            var percentage = BitmapHelpers.IsHorizontal(bitmap) ? 0.85 : 0.55;
            using (var bitmapScaled = BitmapHelpers.CompressByWidth(bitmap, (int)(width * percentage)))
            {
                var (defaultRadius, bottomZero) = GetRadiuses();
                var radius = defaultRadius + 5;  
                switch (CurrentStickingType)
                {
                    case ChatMessageStickingType.NotStrick:
                        return bitmapScaled.Round(radius, radius, radius, radius);
                    case ChatMessageStickingType.BottomStrick:
                        return bitmapScaled.Round(radius, radius, radius, bottomZero);
                    case ChatMessageStickingType.TopStrick:
                        return bitmapScaled.Round(bottomZero, radius, radius, radius);
                    case ChatMessageStickingType.TopBottomStrick:
                        return bitmapScaled.Round(bottomZero, radius, radius, bottomZero);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Reads two dimension resources as pixels, truncated to int. The first becomes the base
        /// radius and the second the radius for joined corners.
        /// </summary>
        private (int, int) GetRadiuses()
        {
            var radiusWithoutIcon = (int) ItemView.Context.Resources.GetDimension(Resource.Dimension.chat_image_radius_default_empty);
            var radiusWithIcon = (int) ItemView.Context.Resources.GetDimension(Resource.Dimension.chat_image_radius_empty);
            return (radiusWithoutIcon, radiusWithIcon);
        }

        /// <summary>
        /// Setting the state stores it and shows exactly one of the three indicator views; an
        /// undefined value throws.
        /// </summary>
        private ChatFileLoadingState LoadingState
        {
            get => fileLoadingState;
            set
            {
                fileLoadingState = value;
                switch (value)
                {
                    case ChatFileLoadingState.Loaded:
                        fileNotLoaded.Visibility = ViewStates.Gone;
                        fileLoading.Visibility = ViewStates.Gone;
                        fileLoaded.Visibility = ViewStates.Visible;
                        break;
                    case ChatFileLoadingState.Loading:
                        fileNotLoaded.Visibility = ViewStates.Gone;
                        fileLoading.Visibility = ViewStates.Visible;
                        fileLoaded.Visibility = ViewStates.Gone;
                        break;
                    case ChatFileLoadingState.NotLoaded:
                        fileNotLoaded.Visibility = ViewStates.Visible;
                        fileLoading.Visibility = ViewStates.Gone;
                        fileLoaded.Visibility = ViewStates.Gone;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value), value, null);
                }
            }
        }

        private ChatFileLoadingState fileLoadingState;
        private readonly TextView fileName;
        private readonly TextView fileSize;
        private readonly ImageView fileNotLoaded;
        private readonly ProgressBar fileLoading;
        private readonly ImageView fileLoaded;
        private readonly ImageView imageView;
        private readonly View fileMessageWrapper;
        private readonly Handler handler;
        private readonly object bindSync;
        /// <summary>
        /// Holds the id of the message last bound as an image, used to decide whether the current
        /// bitmap may stay.
        /// </summary>
        private Guid messageId;
    }
}
