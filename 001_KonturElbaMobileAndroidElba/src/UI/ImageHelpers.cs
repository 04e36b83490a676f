/*
 * Static bitmap utilities: decode bytes into RGB565 bitmaps, look up drawables by file name, scale
 * images to a fixed longer side and turn images upright from their EXIF orientation. File paths
 * read orientation through Android's ExifInterface. Streams and byte arrays use ExifLib, rewinding
 * the stream before and after reading. Rotation goes through RotateImageByOrientation, which for
 * 90, 180 or 270 degrees returns a new bitmap and recycles the source.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Support.V4.Content;
using Android.Text.Style;
using Android.Util;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public static class ImageHelpers
    {

        public static ImageSpan MakeImageSpan(Context context, int drawableResId, int size)
        {
            Drawable drawable = UIHelpersAndroid.GetDrawableCrossplatform(context, drawableResId);
            // Mutating keeps the bounds change from affecting other users of the same cached
            // drawable.
            drawable.Mutate();
            drawable.SetBounds(0, 0, size, size);
            return new ImageSpan(drawable, SpanAlign.Baseline);
        }

        public static Bitmap DecodeByteArray(byte[] bytes)
        {
            // RGB565 uses 2 bytes per pixel instead of ARGB8888's 4 and drops alpha.
            BitmapFactory.Options options = new BitmapFactory.Options
            {
                InPreferredConfig = Bitmap.Config.Rgb565
            };

            return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, options);
        }

        public static Task<Bitmap> DecodeByteArrayAsync(byte[] bytes)
        {
            BitmapFactory.Options options = new BitmapFactory.Options
            {
                InPreferredConfig = Bitmap.Config.Rgb565,
            };

            return BitmapFactory.DecodeByteArrayAsync(bytes, 0, bytes.Length, options);
        }


        public static Drawable GetImageByPath(string path, Context context)
        {
            // Finds the id by reflecting over the generated Resource.Drawable fields, so
            // "icon.png" reads field "icon"; an unknown name makes GetField return null and the
            // GetValue call throw.
            var nameId = (int)typeof(Resource.Drawable).GetField(path.Replace(".png", "")).GetValue(null);

            return ContextCompat.GetDrawable(context, nameId);
        }

        public static Bitmap RotateImage(this string path)
        {
            var orientation = GetOrientationByNative(path);
            return RotateImageByOrientation(BitmapFactory.DecodeFile(path), orientation);
        }

        public static Bitmap RotateImage(this byte[] bytes)
        {
            return RotateImage(bytes, BitmapFromByteArray(bytes));
        }

        public static Bitmap BitmapFromByteArray(byte[] bytes, BitmapFactory.Options options = null)
        {
            return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, options);
        }

        public static Bitmap RotateImage(this Stream stream)
        {
            var orientation = GetOrientationByDotNet(stream);
            var bitmap = BitmapFactory.DecodeStream(stream);
            // Rewinds again after decoding so callers can reread the stream.
            stream.Position = 0;

            return RotateImageByOrientation(bitmap, orientation);
        }

        public static Bitmap RotateImage(Stream stream, Bitmap image)
        {
            var orientation = GetOrientationByDotNet(stream);
            return RotateImageByOrientation(image, orientation);
        }

        public static Bitmap RotateImage(byte[] bytes, Bitmap image)
        {
            using (var stream = new MemoryStream(bytes))
            {
                var orientation = GetOrientationByDotNet(stream);
                return RotateImageByOrientation(image, orientation);
            }

        }

        public static Bitmap CompressImage(this Bitmap fullSizeImage)
        {
            if (fullSizeImage == null)
                return null;

            // Scales the longer side to 2048 and keeps the aspect ratio with integer division:
            // 4000x3000 becomes 2048x1536. Smaller images are scaled up as well.
            var maxCapacity = 2048;
            int height;
            int width;

            var fullWidth = fullSizeImage.Width;
            var fullHeight = fullSizeImage.Height;

            if (fullWidth > fullHeight)
            {
                width = maxCapacity;
                height = fullHeight * maxCapacity / fullWidth;
            }
            else
            {
                height = maxCapacity;
                width = fullWidth * maxCapacity / fullHeight;
            }

            return Bitmap.CreateScaledBitmap(fullSizeImage, width, height, false);
        }

        private static Bitmap RotateImageByOrientation(Bitmap image, Orientation orientation)
        {
            // Only the three plain rotations are handled; mirrored and other EXIF values return
            // the image unchanged.
            switch (orientation)
            {
                case Orientation.Rotate180:
                    return RotateImageByDegree(image, 180);
                case Orientation.Rotate270:
                    return RotateImageByDegree(image, 270);
                case Orientation.Rotate90:
                    return RotateImageByDegree(image, 90);
                default:
                    return image;
            }
        }

        private static Bitmap RotateImageByDegree(Bitmap img, int degree)
        {
            Matrix matrix = new Matrix();
            matrix.PostRotate(degree);
            Bitmap rotatedImg = Bitmap.CreateBitmap(img, 0, 0, img.Width, img.Height, matrix, true);
            // The source is recycled, so after a rotation the bitmap passed in must not be used
            // again.
            img.Recycle();
            return rotatedImg;
        }

        private static Orientation GetOrientationByNative(string path)
        {
            var exif = new ExifInterface(path);
            var orientationIndex = exif.GetAttributeInt(ExifInterface.TagOrientation,
                (int)Orientation.Normal);
            return (Orientation)orientationIndex;
        }

        private static Orientation GetOrientationByDotNet(Stream stream)
        {
            // Defaults to Normal; a read failure is only written to the console.
            var resultOrientation = (int)Orientation.Normal;

            stream.Position = 0;
            try
            {
                var reader = new ExifLib.ExifReader(stream);
                if (reader.GetTagValue(ExifLib.ExifTags.Orientation, out ushort orientation))
                    resultOrientation = orientation;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                stream.Position = 0;
            }

            return (Orientation)resultOrientation;
        }
    }
}
