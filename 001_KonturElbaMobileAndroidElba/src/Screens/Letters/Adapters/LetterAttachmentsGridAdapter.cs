/*
 * Fills a grid of letter attachment cells, each showing the file name and either a loading state
 * or a preview of the attachment. InitView ties a recycled cell view to an item, records the pair
 * in boundItems and sets the item's OnStatusChanged callback, so that later status changes redraw
 * that cell. UpdateView does its work through the injected UI thread. Before drawing, it checks
 * boundItems so that a callback from an item whose cell was reused for another item draws nothing.
 * Previews are decoded from the first stream in the item's previews, and large images are cropped
 * before display.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.Core.Business.Letters;
using Java.IO;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Grid;
using IOException = System.IO.IOException;
using Stream = System.IO.Stream;
using View = Android.Views.View;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Letters.Adapters
{
    public class LetterAttachmentsGridAdapter : BaseGridAdapter<LetterAttachmentViewData>
    {
        private readonly IUiThread uiThread;
        /// <summary>
        /// Maps each cell view to the item it shows now; a rebind overwrites the entry, and the
        /// code here never removes entries.
        /// </summary>
        private readonly Dictionary<View, LetterAttachmentViewData> boundItems = new Dictionary<View, LetterAttachmentViewData>();

        public LetterAttachmentsGridAdapter(LayoutInflater layoutInflater, IUiThread uiThread) : base(layoutInflater)
        {
            this.uiThread = uiThread;
        }

        protected override int GetItemLayoutId() => Resource.Layout.letter_attachment_layout;

        protected override void InitView(View view, LetterAttachmentViewData item)
        {
            var attachmentFileNameTextView = view.FindViewById<SpecialTextView>(Resource.Id.attachmentFileNameTextView);
            // Middle ellipsis keeps both the start and the end of a long file name visible on one
            // line.
            attachmentFileNameTextView.Ellipsize = TextUtils.TruncateAt.Middle;
            attachmentFileNameTextView.SingleLine = true;
            attachmentFileNameTextView.Text = item.FileName;

            // The status callback is replaced on each bind, so a rebind does not add more
            // callbacks. Updates for an item are dropped once its view is bound to another item.
            boundItems[view] = item;
            item.OnStatusChanged = () =>
                {
                    UpdateView(view, item);
                };

            UpdateView(view, item);
        }

        private void UpdateView(View view, LetterAttachmentViewData item)
        {
            // The boundItems check and all view changes run inside uiThread.Invoke, whichever
            // thread raised the status change.
            uiThread.Invoke(
                () =>
                {
                    LetterAttachmentViewData boundItem;
                    // Compares by reference, so a distinct but equal item object still counts as
                    // stale. A view with no entry is drawn.
                    if (boundItems.TryGetValue(view, out boundItem) && !ReferenceEquals(boundItem, item))
                    {
                        return;
                    }

                    var attachmentBoxView = view.FindViewById<ViewGroup>(Resource.Id.attachmentBoxView);
                    var attachmentInnerBoxView = view.FindViewById<ViewGroup>(Resource.Id.attachmentInnerBoxView);
                    var progressBarView = view.FindViewById<ProgressBar>(Resource.Id.progressBarView);
                    var attachmentPreviewImageView = view.FindViewById<ImageView>(Resource.Id.attachmentPreviewImageView);

                    // Statuses other than these two leave the cell as it was last drawn.
                    switch (item.Status)
                    {
                        case LetterAttachmentStatus.MustNotDisplay:
                            attachmentBoxView.Enabled = false;
                            attachmentInnerBoxView.SetBackgroundColor(Color.WhiteSmoke);
                            attachmentPreviewImageView.Visibility = ViewStates.Gone;
                            progressBarView.Visibility = ViewStates.Visible;
                            break;
                        case LetterAttachmentStatus.CanDisplay:
                            attachmentBoxView.Enabled = true;
                            attachmentInnerBoxView.SetBackgroundColor(Color.White);
                            progressBarView.Visibility = ViewStates.Gone;
                            attachmentPreviewImageView.Visibility = ViewStates.Visible;

                            if (item.PreviewsAvailable)
                            {
                                // Only the first preview stream is shown, even when several are
                                // available.
                                var preview = item.Previews.First();
                                SetPreview(attachmentPreviewImageView, preview);
                            }
                            else
                            {
                                SetPreviwEmpty(attachmentPreviewImageView);
                            }

                            break;
                    }
                });
        }

        /// <summary>
        /// If decoding fails, DecodeStream returns null and the image view keeps its previous
        /// image; only the scale type changes.
        /// </summary>
        private static void SetPreview(ImageView filePreviewImageView, Stream preview)
        {
            filePreviewImageView.SetScaleType(ImageView.ScaleType.CenterCrop);
            var bitmap = BitmapFactory.DecodeStream(preview);
            if (bitmap != null)
            {
                // Cropping happens only when both sides exceed 1000 pixels; a 1200x800 image is
                // shown unchanged.
                filePreviewImageView.SetImageBitmap(
                    bitmap.Width > 1000 && bitmap.Height > 1000 ? ResizeAndCropImage(bitmap) : bitmap);
            }
        }

        /// <summary>
        /// Crops from (100,100): the width is always W-200, and the height is W-200 when the image
        /// is taller than wide, otherwise H-100. For example, 2000x3000 gives an 1800x1800 square,
        /// and 3000x2000 gives 2800x1900.
        /// </summary>
        private static Bitmap ResizeAndCropImage(Bitmap bitmap) =>
            Bitmap.CreateBitmap(bitmap,
                100,
                100,
                bitmap.Width - 200,
                bitmap.Width < bitmap.Height
                    ? bitmap.Width - 200
                    : bitmap.Height - 100);

        /// <summary>
        /// Shows the no-preview drawable centred at its own size instead of cropped.
        /// </summary>
        private static void SetPreviwEmpty(ImageView filePreviewImageView)
        {
            filePreviewImageView.SetScaleType(ImageView.ScaleType.Center);
            filePreviewImageView.SetImageResource(Resource.Drawable.no_preview);
        }
    }
}
