/*
 * Builds square thumbnail views for a quasi-list from server file streams keyed by file id.
 * SetServerFileStreams must supply a stream for an id before GetView is asked for it. The first
 * load of an id crops and decodes its stream, then caches the bitmap, and later views reuse that
 * bitmap.
 */
namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Android.Content;
    using Android.Graphics;
    using Android.Views;
    using Core.Helpers;
    using Core.Storage;
    using Plugin.ImageEdit;
    using UI;

    public class StreamToSquareImageViewQuasiListAdapter : QuasiListAdapter
    {
        public StreamToSquareImageViewQuasiListAdapter(Context context)
        {
            this.context = context;
            this.imagesStreams = new System.Collections.Generic.Dictionary<Guid, Stream>();
            croppedBitmaps = new System.Collections.Generic.Dictionary<Guid, Bitmap>();
        }

        /// <summary>
        /// Replaces the whole stream map, and ToDictionary throws on duplicate ids. Bitmaps already
        /// cached stay in use for their ids.
        /// </summary>
        public void SetServerFileStreams(ServerFileStream[] streams)
        {
            imagesStreams = streams.ToDictionary(x => x.ServerFileId, x => x.Stream);
        }

        public View GetView(object boxedFileId)
        {
            var fileId = (Guid)boxedFileId;

            var imageView = new AsyncImageView(context);
            imageView.SetAdjustViewBounds(true);

            Bitmap savedBitmap;
            // The cache is filled only when a load finishes, so views created before that each
            // crop the stream again.
            if (croppedBitmaps.TryGetValue(fileId, out savedBitmap))
            {
                imageView.ImageSource = () => Task.FromResult(savedBitmap);
            }
            else
            {
                // The indexer throws if an id has neither a cached bitmap nor a stream.
                var imageStream = imagesStreams[fileId].SeekStartIfCan();
                imageView.ImageSource = async () =>
                    {
                        using (var croppedImageStream = await CropToSquare(imageStream))
                        {
                            var bitmap = await BitmapFactory.DecodeStreamAsync(croppedImageStream);
                            croppedBitmaps[fileId] = bitmap;
                            return bitmap;
                        }
                    };
            }
            return imageView;
        }

        private async Task<Stream> CropToSquare(Stream stream)
        {
            var bytes = stream.SeekStartIfCan().ReadToEnd();
            // Rewinds the stream so a later crop of the same id can read it again.
            stream.Position = 0;
            using (var edit = await CrossImageEdit.Current.CreateImageAsync(bytes))
            {
                // Keeps the top-left square: a 1200x800 image gives an 800x800 crop, which is then
                // scaled to 400x400 and encoded as JPEG at quality 80.
                var size = Math.Min(edit.Height, edit.Width);
                var cropped = new MemoryStream(await Task.Run(() => edit.Crop(0, 0, size, size).Resize(400, 400).ToJpeg(80)));
                return cropped;
            }
        }

        public int? GetDividerLayoutId()
        {
            return null;
        }

        private readonly Context context;

        private System.Collections.Generic.Dictionary<Guid, Stream> imagesStreams;
        private readonly System.Collections.Generic.Dictionary<Guid, Bitmap> croppedBitmaps;
    }
}
