/*
 * Shows the device's gallery images, newest first, in a RecyclerView in which a tap toggles
 * selection and each selected tile shows its 1-based place in the selection order. The adapter
 * reads the MediaStore once, at construction, into an array of URI and file-name pairs. When a
 * camera callback is supplied, position 0 becomes a camera tile and every gallery position shifts
 * by one. Each holder loads its thumbnail off the UI thread through the shared image cache and
 * posts the bitmap back to the main looper. After each tap the adapter redraws the affected tiles
 * and reports the selected entries in the order they were tapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using ContentResolver = Android.Content.ContentResolver;
using ContentUris = Android.Content.ContentUris;
using Context = Android.Content.Context;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class MultiselectBottomDialogAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Holds one tile's views. holderPosition is the adapter position last bound, camera offset
        /// included, and is -1 while unbound.
        /// </summary>
        private class ViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// Runtime constructor for wrapping an existing Java instance; it leaves every field
            /// unset.
            /// </summary>
            public ViewHolder(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public ViewHolder(View itemView, Action<int> onClick, ImagesCache cache) : base(itemView)
            {
                this.onClick = onClick;
                this.cache = cache;

                leftMargin = itemView.FindViewById(Resource.Id.leftMargin);
                rightMargin = itemView.FindViewById(Resource.Id.rightMargin);
                imageView = itemView.FindViewById<ImageView>(Resource.Id.imageView);
                camera = itemView.FindViewById(Resource.Id.camera);
                countCross = itemView.FindViewById<TextView>(Resource.Id.countCross);
                loader = itemView.FindViewById(Resource.Id.loader);
                // The click reports the position stored at bind time, not a gallery index, so
                // OnHolderClicked must subtract the camera offset itself.
                imageView.Click += (sender, args) => OnClick();
                // BindAsync runs on a thread-pool thread, so view updates are posted through this
                // main-looper handler.
                handler = new Handler(Looper.MainLooper);
                cancellationTokenSource = new CancellationTokenSource();
            }

            private void OnClick()
            {
                onClick?.Invoke(holderPosition);
            }

            public static int LayoutId { get;} = Resource.Layout.item_multi_select_bottom_dialog;

            public void BindAsCamera()
            {
                // The camera tile always sits at position 0, which OnHolderClicked routes to the
                // camera callback instead of toggling selection.
                holderPosition = 0;

                loader.Visibility = ViewStates.Gone;
                // Holders are reused, so any thumbnail left from an earlier gallery binding is
                // cleared.
                imageView.SetImageResource(0);
                camera.Visibility = ViewStates.Visible;
                countCross.Visibility = ViewStates.Gone;
                leftMargin.Visibility = ViewStates.Visible;
                rightMargin.Visibility = ViewStates.Gone;
            }
            
            public void Bind(Android.Net.Uri imagePath, int position, bool isLast, int crossCount)
            {
                lock (bindSync)
                {
                    // Cancelling the previous token means an earlier load that finishes after this
                    // point skips posting its bitmap onto this reused holder.
                    cancellationTokenSource?.Cancel();
                    cancellationTokenSource?.Dispose();
                    cancellationTokenSource = new CancellationTokenSource();
                    SetCrossValue(0);

                    holderPosition = position;

                    camera.Visibility = ViewStates.Gone;
                    countCross.Visibility = ViewStates.Visible;
                    leftMargin.Visibility = ViewStates.Visible;
                    // Every tile gets the left margin, and only the last gets the right one as
                    // well. With ItemCount 10, only position 9 shows both.
                    rightMargin.Visibility = isLast ? ViewStates.Visible : ViewStates.Gone;

                    loader.Visibility = ViewStates.Visible;
                    imageView.SetImageResource(0);

                    var token = cancellationTokenSource.Token;
                    // Not awaited: Bind returns at once with the loader showing, and the bitmap
                    // arrives later through the handler.
                    Task.Run(async () => await BindAsync(imagePath, token));
                    SetCrossValue(crossCount);
                }
            }

            private async Task BindAsync(Android.Net.Uri path, CancellationToken token)
            {
                var task = cache.GetSmallSquareBitmapRounded(path, ItemView.Context, token);
                var bitmap = await task;
                // The check comes after the await because a rebind can cancel the token while the
                // cache is still working.
                if (token.IsCancellationRequested) return;
                
                handler.Post(() =>
                {
                    loader.Visibility = ViewStates.Gone;
                    imageView.SetImageBitmap(bitmap);
                });
            }

            private void SetCrossValue(int number)
            {
                // Zero means unselected and gives an empty badge. Any other number, for example 2,
                // gives the filled badge with the text "2".
                if (number == 0)
                {
                    countCross.SetBackgroundResource(Resource.Drawable.bg_empty_cross_in_gallery_dialog);
                    countCross.Text = string.Empty;
                } 
                else
                {
                    countCross.SetBackgroundResource(Resource.Drawable.bg_filled_cross_in_gallery_dialog);
                    countCross.Text = number.ToString();
                }
            }

            /// <summary>
            /// Called from OnViewRecycled. It does not cancel a pending load, which the next Bind
            /// cancels instead.
            /// </summary>
            public void Unbind()
            {
                SetCrossValue(0);
                countCross.Text = string.Empty;
                imageView.SetImageResource(0);
                holderPosition = -1;
            }

            private readonly Action<int> onClick;
            private readonly ImagesCache cache;

            private readonly ImageView imageView;
            private readonly View camera;
            private readonly TextView countCross;
            private readonly View leftMargin;
            private readonly View rightMargin;
            private readonly View loader;
            private readonly Handler handler;
            private CancellationTokenSource cancellationTokenSource;

            private int holderPosition = -1;
            private readonly object bindSync = new object();

        }

        /// <summary>
        /// Adapter positions, camera offset included, in the order they were tapped. The element at
        /// index i shows badge number i + 1.
        /// </summary>
        private int[] selectedIndices;

        private readonly Context context;
        private readonly Action<UriWithCustomFileName[]> onSelectedFilesChanged;
        private readonly ImagesCache cache;
        private readonly ILog log;
        private readonly bool needCamera;
        /// <summary>
        /// Filled once in the constructor and not reloaded afterwards.
        /// </summary>
        private readonly UriWithCustomFileName[] paths;
        private readonly Action onCameraClicked;

        public MultiselectBottomDialogAdapter(Context context, Action<UriWithCustomFileName[]> onSelectedFilesChanged,
            ImagesCache cache, ILog log, Action onCameraClicked = null)
        {
            this.context = context;
            this.onSelectedFilesChanged = onSelectedFilesChanged;
            this.cache = cache;
            this.log = log;
            // Whether a camera tile exists depends only on whether a camera callback was passed.
            this.needCamera = onCameraClicked != null;
            this.onCameraClicked = onCameraClicked;
            paths = GetGalleryImagePaths();
            selectedIndices = Array.Empty<int>();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holderObj, int position)
        {
            if (!(holderObj is ViewHolder holder)) return;
            
            if (position == 0 && needCamera)
            {
                holder.BindAsCamera();
                return;
            };
            
            // для камеры position возросло на 1 (нужно посчитать корректный положение по пути из галлереи)
            var info = GetPath(position - CameraDelta);

            if (info.Uri == null || info.Uri.Path.IsNotFilled()) return;

            // Example with the camera tile: position 3 shows paths[2]. If selectedIndices is [5,
            // 3], its badge is IndexOf 1 + 1 = 2.
            holder.Bind(info.Uri, position, position == ItemCount - 1, GetCrossIndex(position));
        }

        /// <summary>
        /// Offset between adapter positions and indices into paths.
        /// </summary>
        private int CameraDelta => needCamera ? 1 : 0;

        public override void OnViewRecycled(Java.Lang.Object holderObj)
        {
            base.OnViewRecycled(holderObj);

            if (!(holderObj is ViewHolder holder)) return;

            holder.Unbind();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(context).Inflate(ViewHolder.LayoutId, parent, false);
            var holder = new ViewHolder(view, OnHolderClicked, cache);

            return holder;
        }

        private int GetCrossIndex(int holderPosition)
        {
            // IndexOf returns -1 for a position that is not selected, so the + 1 gives 0, the
            // empty badge. For [5, 3], position 4 gives 0 and position 5 gives 1.
            return !selectedIndices.IsEmpty() ? Array.IndexOf(selectedIndices, holderPosition) + 1 : 0;
        }

        private void OnHolderClicked(int index)
        {
            // Position 0 with a camera is never added to selectedIndices.
            if (index == 0 && needCamera)
            {
                onCameraClicked?.Invoke();
                return;
            }

            // Toggles selection. A position already present is removed and the order of the rest
            // is kept; a new one is appended. For example, [5, 3] with a tap on 5 becomes [3], and
            // with a tap on 7 becomes [5, 3, 7].
            selectedIndices = selectedIndices.Contains(index)
                ? selectedIndices.Where(x => x != index).ToArray()
                : selectedIndices.Concat(new[] { index }).Distinct().ToArray();

            // Removing an item renumbers those after it, so every remaining selected tile is
            // redrawn. In the [5, 3] to [3] case, tile 3 changes from 2 to 1.
            foreach (var otherItem in selectedIndices.Where(x => x != index))
            {
                NotifyItemChanged(otherItem);
            }

            // Redraws the tapped tile as well, because it was either just numbered or just
            // cleared.
            NotifyItemChanged(index);

            // для камеры position возросло на 1 (нужно посчитать корректный положение по пути из галлереи)
            var designatedPaths = selectedIndices.Select(x => GetPath(x - CameraDelta)).Where(x => x.Uri.Path.IsFilled());
            onSelectedFilesChanged?.Invoke(designatedPaths.ToArray());
        }

        /// <summary>
        /// Queries external images sorted by modification date, descending. Any exception is
        /// logged, and the rows collected up to that point are still returned, so a failure can
        /// give a partial or empty list.
        /// </summary>
        private UriWithCustomFileName[] GetGalleryImagePaths()
        {
            var result = new List<UriWithCustomFileName>();

            try
            {
                var externalUri = MediaStore.Images.Media.ExternalContentUri;
                var projection = new[]
                {
                    MediaStore.Images.ImageColumns.Id,
                    MediaStore.Images.Media.InterfaceConsts.DateModified,
                    MediaStore.Images.Media.InterfaceConsts.MimeType,
                    MediaStore.Images.Media.InterfaceConsts.DisplayName
                };

                // Uses the resolver of the activity held by ActivityKeeper rather than the
                // adapter's context field.
                var resolver = ActivityKeeper.Instance.Activity.ContentResolver;
                if (resolver == null)
                    throw new NullReferenceException("contentResolver is null.");

                // The using block closes the cursor even when a row throws.
                using (var cursor = resolver.Query(externalUri, projection, null, null, MediaStore.Images.Media.InterfaceConsts.DateModified + " DESC"))
                {
                    if (cursor == null)
                        throw new NullReferenceException("cursor is null.");

                    var idColumn = cursor.GetColumnIndexOrThrow(MediaStore.MediaColumns.Id);
                    var mimeTypeColumn = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.MimeType);
                    var displayNameColumn = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.DisplayName);

                    while (cursor.MoveToNext())
                    {
                        var displayName = cursor.GetString(displayNameColumn);
                        var mimeType = cursor.GetString(mimeTypeColumn);
                        var extension = MimeTypeMap.Singleton.GetExtensionFromMimeType(mimeType);

                        // Builds the item's content URI from its row id. For example, id 42
                        // appends /42 to the external images URI.
                        var uri = ContentUris.WithAppendedId(MediaStore.Images.Media.ExternalContentUri, cursor.GetLong(idColumn));
                        if(uri == null)
                            continue;

                        var filename = displayName;
                        // A display name that does not end in the extension of its MIME type is
                        // replaced by the URI's last segment plus that extension. For example,
                        // "IMG_1" with image/jpeg and id 42 becomes "42.jpg". A null name stays
                        // null.
                        if (filename != null && !filename.EndsWith($".{extension}"))
                            filename = $"{uri.LastPathSegment}.{extension}";

                        var uriWithName = new UriWithCustomFileName(uri, filename);
                        result.Add(uriWithName);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("android gallery images loading error", ex);
            }

            return result.ToArray();
        }

        private UriWithCustomFileName GetPath(int position)
        {
            return paths.GetSafeOrDefault(position);
        }

        /// <summary>
        /// The number of gallery images, plus one for the camera tile when it is present.
        /// </summary>
        public override int ItemCount => (paths?.Length ?? 0) + CameraDelta;
    }
}
