/*
 * Base view holder for a content card: it looks up the image, title and description views,
 * attaches the adapter's shared click listener, and leaves UpdateData to subclasses. Image loading
 * goes through BindImage, which takes a cancellation token. Subclasses swap TokenSource under
 * BindSync, so rebinding the holder can cancel the load that was started for its previous item.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.MarketingContent;
using Kontur.Elba.Mobile.Core.UI;
using File = Java.IO.File;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent
{
    public abstract class ElbaBaseContentViewHolder : RecyclerView.ViewHolder
    {
        protected readonly IInternetImagesCache InternetImagesCache;
        protected readonly IUiThread UiThread;

        protected readonly ImageView ImageView;
        protected readonly SpecialTextView TitleTextView;
        protected readonly TextView DescriptionTextView;

        /// <summary>
        /// Lock object that subclasses use when cancelling or replacing TokenSource.
        /// </summary>
        protected readonly object BindSync;
        
        /// <summary>
        /// Created in the constructor so a subclass's first cancel always has a target. It is
        /// replaced on each image load.
        /// </summary>
        protected CancellationTokenSource TokenSource;
        
        public ElbaBaseContentViewHolder(View itemView, OnClickListener onClickListener, 
            IInternetImagesCache internetImagesCache, IUiThread uiThread) 
            : base(itemView)
        {
            InternetImagesCache = internetImagesCache;
            UiThread = uiThread;
            
            ImageView = itemView.FindViewById<ImageView>(Resource.Id.i_elba_content_image);
            TitleTextView = itemView.FindViewById<SpecialTextView>(Resource.Id.i_elba_content_title);
            DescriptionTextView = itemView.FindViewById<TextView>(Resource.Id.i_elba_content_description);
            
            itemView.SetOnClickListener(onClickListener);
            TokenSource = new CancellationTokenSource();
            BindSync = new object();

            // Titles are capped at three lines and cut with an ellipsis at the end.
            TitleTextView.Ellipsize = TextUtils.TruncateAt.End;
            TitleTextView.SetMaxLines(3);
        }

        public abstract void UpdateData(IContentItem item);
        
        /// <summary>
        /// This polls the cache every 500 ms until the image bytes appear, so it waits indefinitely
        /// unless the token is cancelled. The bitmap is decoded off the UI thread and set on it,
        /// unless the token was cancelled by then.
        /// </summary>
        protected async Task BindImage(string url, CancellationToken tokenSourceToken)
        {
            // When cancelled, Task.Delay throws TaskCanceledException, which derives from
            // OperationCanceledException and is swallowed below. Any other error is written to the
            // console and rethrown to the caller.
            try
            {
                var imageBytes = InternetImagesCache.GetImageIfExists(url);

                while (imageBytes == null)
                {
                    await Task.Delay(500, tokenSourceToken);
                    imageBytes = InternetImagesCache.GetImageIfExists(url);
                }

                var bitmap = ImageHelpers.DecodeByteArray(imageBytes);

                UiThread.Invoke(() =>
                {
                    // Cancellation is checked again on the UI thread because the holder may have
                    // been rebound after decoding finished. Without this check, a recycled card
                    // could show the previous item's picture. If the bytes were already cached,
                    // this is the only cancellation check.
                    if (tokenSourceToken.IsCancellationRequested)
                    {
                        return;
                    }
                    ImageView.SetImageBitmap(bitmap);
                });
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }
    }
}
