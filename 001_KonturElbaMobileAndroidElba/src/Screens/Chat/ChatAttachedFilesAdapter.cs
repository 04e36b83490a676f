/*
 * Shows the files attached to a chat message as a horizontal list of cards, with an image
 * thumbnail for image files and a name-and-extension card for other files. The adapter holds a
 * private copy of the list assigned to Items, and the RecyclerView asks it for the count and for
 * views to bind. Each ViewHolder remembers the position it was last bound to. Its close button
 * reports that position back through the adapter to the onFileDeleted callback given to the
 * constructor, so the owner decides how to remove the file and then reassigns Items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat
{
    public class ChatAttachedFilesAdapter : RecyclerView.Adapter
    {
        private readonly Action<int> onFileDeleted;
        private List<FileAttachResult> files;
        public ChatAttachedFilesAdapter(Action<int> onFileDeleted)
        {
            this.onFileDeleted = onFileDeleted;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holderObj, int position)
        {
            // A null file leaves the holder as it was last bound, so it keeps the previous card's
            // content and its remembered position.
            var file = GetFile(position);
            if (holderObj is ViewHolder holder && file != null)
            {
                holder.Bind(file, position);
            }
        }

        private FileAttachResult GetFile(int position)
        {
            return files.GetSafeOrDefault(position);
        }
        
        /// <summary>
        /// Only the text views are cleared here; the image keeps its bitmap until the next Bind
        /// replaces it.
        /// </summary>
        public override void OnViewRecycled(Java.Lang.Object obj)
        {
            base.OnViewRecycled(obj);
            if (obj is ViewHolder holder)
            {
                holder.Unbind();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ViewHolder(
                LayoutInflater.From(parent.Context).Inflate(Resource.Layout.chat_attach_file_item, parent, false), 
                OnDeleted);
        }

        private void OnDeleted(int position)
        {
            onFileDeleted?.Invoke(position);
        }

        /// <summary>
        /// Before Items is first set, the list is null and the count is 0, so nothing is bound.
        /// </summary>
        public override int ItemCount => files?.Count ?? 0;

        public IReadOnlyList<FileAttachResult> Items
        {
            get { return files; }
            set
            {
                // ToList copies the incoming sequence, so later changes to the caller's list are
                // not seen until Items is set again; a null value throws from ToList.
                files = value.ToList();
                NotifyDataSetChanged();
            }
        }

        private class ViewHolder : RecyclerView.ViewHolder
        {
            private readonly Action<int> onDeleted;
            private readonly TextView fileName;
            private readonly TextView fileExtension;
            private readonly ImageView attachedImage;
            private readonly View attachedFile;
            /// <summary>
            /// Holds -1 until the first Bind, so a tap before binding reports -1 to the delete
            /// callback.
            /// </summary>
            private int position;

            public ViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference,
                transfer)
            {
            }

            public ViewHolder(View itemView, Action<int> onDeleted) : base(itemView)
            {
                this.onDeleted = onDeleted;
                fileName = itemView.FindViewById<TextView>(Resource.Id.file_name);
                fileExtension = itemView.FindViewById<TextView>(Resource.Id.file_extension);
                attachedImage = itemView.FindViewById<ImageView>(Resource.Id.attached_image);
                attachedFile = itemView.FindViewById(Resource.Id.attached_file);
                itemView.FindViewById<View>(Resource.Id.attached_file_close)
                    .Click += (sender, args) => OnDelete();
                position = -1;
            }

            private void OnDelete()
            {
                onDeleted?.Invoke(position);
            }

            public void Bind(FileAttachResult file, int holderPosition)
            {
                // The position is captured at bind time, and a delete tap reports it as it was
                // then.
                position = holderPosition;
                var fileExtension = StringHelpers.GetFileExtension(file.FileName);
                // Both branches set the visibility of both views, because a recycled holder may
                // still be showing the other kind of card.
                if (StringHelpers.ExtensionIsImage(fileExtension))
                {
                    attachedImage.Visibility = ViewStates.Visible;
                    attachedFile.Visibility = ViewStates.Gone;

                    attachedImage.SetImageBitmap(GetImage(file));
                }
                else
                {
                    attachedImage.Visibility = ViewStates.Gone;
                    attachedFile.Visibility = ViewStates.Visible;
                    
                    fileName.Text = file.FileName;
                    this.fileExtension.Text = fileExtension;
                }
            }

            private Bitmap GetImage(FileAttachResult file)
            {
                // The stream is rewound first because it may already have been read, for example
                // by an earlier bind of the same file.
                var stream = file.Stream.SeekStartIfCan();
                var bounds = ItemView.ClipBounds;
                // RGB_565 uses 2 bytes per pixel instead of 4, halving the memory of the decoded
                // bitmap.
                using (var result = BitmapFactory.DecodeStream(stream, bounds,
                    new BitmapFactory.Options {InPreferredConfig = Bitmap.Config.Rgb565}))
                using (var resizedBitmap = result.CompressByLargeEdge(150))
                using (var squaredBitmap = resizedBitmap.Square())
                {
                    // The using blocks dispose the decoded, resized and squared bitmaps once this
                    // returns; only the value from Round leaves the method.
                    return squaredBitmap.Round(2.DpIntoPixels(ItemView.Context));
                }
            }

            public void Unbind()
            {
                fileName.Text = string.Empty;
                fileExtension.Text = string.Empty;
            }
        }
    }
}
