/*
 * Extension methods that crop, scale, round the corners of, and encode Android bitmaps, returning
 * new bitmaps and leaving the input in place. Rounding fills a corner path into an opaque mask and
 * keeps only the source pixels under it; ToCircle chains a centered square crop into that
 * rounding. Two Paint objects are created on first use and then shared by every later rounding
 * call.
 */
using System;
using System.IO;
using Android.Graphics;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public static class BitmapHelpers
    {
        /// <summary>
        /// Opaque anti-aliased paint used both to fill the mask path and to copy the source; for
        /// the mask only its opaque alpha matters.
        /// </summary>
        private static Paint antiAliasPaint;

        /// <summary>
        /// Copy of the anti-aliased paint with DstIn blending: drawing the mask with it keeps
        /// destination pixels only where the mask is opaque.
        /// </summary>
        private static Paint dstInPaint;

        public static bool IsHorizontal(this Bitmap bitmap)
        {
            return bitmap.Width >= bitmap.Height;
        }

        public static Bitmap Round(this Bitmap bitmap, int radius)
        {
            return bitmap.Round(radius, radius, radius, radius);
        }

        public static Bitmap Round(this Bitmap bitmap,
            int leftTopRadius, int rightTopRadius, int rightBottomRadius, int leftBottomRadius)
        {
            if (antiAliasPaint == null)
                antiAliasPaint = new Paint(PaintFlags.AntiAlias) { Color = Color.Red };

            if (dstInPaint == null)
            {
                dstInPaint = new Paint(antiAliasPaint);
                dstInPaint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.DstIn));
            }

            var rounderPath = CreateRounderPath(bitmap.Width, bitmap.Height, leftTopRadius, rightTopRadius, rightBottomRadius, leftBottomRadius);
            using (var mask = Bitmap.CreateBitmap(bitmap.Width, bitmap.Height, Bitmap.Config.Argb8888))
                using (var maskCanvas = new Canvas(mask))
                {
                    maskCanvas.DrawPath(rounderPath, antiAliasPaint);

                    // The result starts transparent; the source is drawn in, then the mask erases
                    // everything outside the path, leaving transparent corners. The caller owns
                    // the returned bitmap.
                    var result = Bitmap.CreateBitmap(bitmap.Width, bitmap.Height, Bitmap.Config.Argb8888);
                    using (var canvas = new Canvas(result))
                    {
                        canvas.DrawBitmap(bitmap, 0, 0, antiAliasPaint);
                        canvas.DrawBitmap(mask, 0, 0, dstInPaint);
                        return result;
                    }
                }
        }

        public static Bitmap ToCircle(this Bitmap bitmap)
        {
            var squareBitmap = bitmap.SquareByCenter();
            try
            {
                // For a 300x200 input the centered square is 200x200, so every corner radius is
                // 100 and the four quadratic corners meet in a circle-like outline.
                var squareMidl = squareBitmap.Width / 2.0;
                // The intermediate square is disposed unless it is the input itself; only the rounded copy is returned.
                return squareBitmap.Round((int)squareMidl);
            }
            finally
            {
                if (!ReferenceEquals(squareBitmap, bitmap))
                    squareBitmap.Dispose();
            }
        }

        public static byte[] Compress(this Bitmap bitmap, Bitmap.CompressFormat format, int quality)
        {
            using (var ms = new MemoryStream())
            {
                // Encodes in the given format; the whole output is buffered in memory and returned
                // as one array.
                bitmap.Compress(format, quality, ms);
                return ms.ToArray();
            }
        }

        private static Bitmap SquareByCenter(this Bitmap bitmap)
        {
            // Crops the largest centered square: for 400x300, size is 300, x is 50 and y is 0.
            var size = Math.Min(bitmap.Height, bitmap.Width);
            var x = (bitmap.Width - size) / 2;
            var y = (bitmap.Height - size) / 2;
            return Bitmap.CreateBitmap(bitmap, x, y, size, size);
        }

        public static Bitmap Square(this Bitmap bitmap)
        {
            var size = Math.Min(bitmap.Height, bitmap.Width);
            return Bitmap.CreateBitmap(bitmap, 0, 0, size, size);
        }

        public static Bitmap ClipTopSquare(this Bitmap bitmap)
        {
            if (bitmap.Width == bitmap.Height)
                return bitmap;

            var size = Math.Min(bitmap.Width, bitmap.Height);
            var halfSize = size / 2;
            var x = (bitmap.Width - halfSize) / 2;
            return Bitmap.CreateBitmap(bitmap, x, 0, halfSize, halfSize);
        }

        public static Bitmap CompressByMinEdge(this Bitmap bitmap, int minEdgeMaxSize)
        {
            // Scales so the shorter edge equals the given size, which can enlarge small images:
            // 400x300 with 150 takes the height branch and yields 200x150.
            return bitmap.Height < bitmap.Width ? bitmap.CompressByHeight(minEdgeMaxSize) : bitmap.CompressByWidth(minEdgeMaxSize);
        }

        public static Bitmap CompressByLargeEdge(this Bitmap bitmap, int largeEdgeMaxSize)
        {
            // Scales the longer edge to the limit but never above its current size, so an image
            // already within the limit keeps its dimensions; 300x600 with 400 yields 200x400.
            return bitmap.Height > bitmap.Width
                ? bitmap.CompressByHeight(Math.Min(largeEdgeMaxSize, bitmap.Height))
                : bitmap.CompressByWidth(Math.Min(largeEdgeMaxSize, bitmap.Width));
        }

        public static Bitmap CompressByWidth(this Bitmap bitmap, int width)
        {
            // The other edge keeps the aspect ratio and is truncated toward zero: width 100 on a
            // 333x200 bitmap gives a height of 60.
            var coef = (float)(width * bitmap.Height) / bitmap.Width;
            return Bitmap.CreateScaledBitmap(bitmap, width, (int)coef, false);
        }

        public static Bitmap CompressByHeight(this Bitmap bitmap, int height)
        {
            var coef = (float)(height * bitmap.Width) / bitmap.Height;
            return Bitmap.CreateScaledBitmap(bitmap, (int)coef, height, false);
        }

        private static Android.Graphics.Path CreateRounderPath(int width, int height,
            int leftTopRadius, int rightTopRadius, int rightBottomRadius, int leftBottomRadius)
        {
            // Traces the outline clockwise from the top-left; a nonzero radius replaces that
            // corner with a quadratic curve whose control point is the corner itself, a zero
            // radius keeps it sharp. The path is left open; filling closes it.
            var path = new Android.Graphics.Path();
            if (leftTopRadius == 0)
            {
                path.MoveTo(0, 0);
            }
            else
            {
                path.MoveTo(0, leftTopRadius);
                path.QuadTo(0, 0, leftTopRadius, 0);
            }

            if (rightTopRadius == 0)
            {
                path.LineTo(width, 0);
            }
            else
            {
                path.LineTo(width - rightTopRadius, 0);
                path.QuadTo(width, 0, width, rightTopRadius);
            }

            if (rightBottomRadius == 0)
            {
                path.LineTo(width, height);
            }
            else
            {
                path.LineTo(width, height - rightBottomRadius);
                path.QuadTo(width, height, width - rightBottomRadius, height);
            }

            if (leftBottomRadius == 0)
            {
                path.LineTo(0, height);
            }
            else
            {
                path.LineTo(leftBottomRadius, height);
                path.QuadTo(0, height, 0, height - leftBottomRadius);
            }

            return path;
        }
    }
}
