// Stand-in for Android.Graphics.Bitmap and BitmapFactory (Mono.Android): images as ARGB pixel arrays; PNG and baseline JPEG are read and written.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Android.Graphics
{
	public sealed class Bitmap : Java.Lang.Object
	{
		readonly int[] pixels;

		// The encoded bytes this bitmap was decoded from while it is unchanged, so that they can be written out again as they were.
		internal byte[] SourceBytes;
		internal CompressFormat SourceFormat;

		Bitmap(int width, int height, Config config)
		{
			Width = width;
			Height = height;
			BitmapConfig = config ?? Config.Argb8888;
			pixels = new int[Math.Max(0, width) * Math.Max(0, height)];
		}

		public int Width { get; }

		public int Height { get; }

		public Config BitmapConfig { get; }

		public bool IsRecycled { get; private set; }

		public void Recycle()
		{
			// Only the flag is set, and Compress is the only method in this stub that checks it,
			// whereas Android refuses other uses of a recycled bitmap as well.
			IsRecycled = true;
		}

		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			if (width <= 0 || height <= 0)
				throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
			return new Bitmap(width, height, config);
		}

		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
		{
			return CreateBitmap(source, x, y, width, height, null, false);
		}

		// A region of the source, mapped through the matrix (rotation, scale, flips) with nearest-neighbour sampling.
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
				throw new Java.Lang.IllegalArgumentException("the region must lie within the bitmap");
			if (m == null || m.IsIdentity)
			{
				// A copy is always made here, whereas Android returns the source itself for an
				// immutable bitmap when the region is the whole bitmap and the matrix is null or
				// identity.
				var region = new Bitmap(width, height, source.BitmapConfig);
				for (int row = 0; row < height; row++)
					Array.Copy(source.pixels, (y + row) * source.Width + x, region.pixels, row * width, width);
				if (x == 0 && y == 0 && width == source.Width && height == source.Height)
				{
					region.SourceBytes = source.SourceBytes;
					region.SourceFormat = source.SourceFormat;
				}
				return region;
			}
			var bounds = new RectF(0, 0, width, height);
			m.MapRect(bounds);
			int newWidth = Math.Max(1, (int)Math.Round(bounds.Width()));
			int newHeight = Math.Max(1, (int)Math.Round(bounds.Height()));
			var inverse = new Matrix();
			if (!m.Invert(inverse))
				return new Bitmap(newWidth, newHeight, source.BitmapConfig);
			var result = new Bitmap(newWidth, newHeight, source.BitmapConfig);
			var point = new float[2];
			for (int row = 0; row < newHeight; row++)
			{
				for (int col = 0; col < newWidth; col++)
				{
					point[0] = col + 0.5f + bounds.Left;
					point[1] = row + 0.5f + bounds.Top;
					inverse.MapPoints(point);
					int sx = (int)Math.Floor(point[0]), sy = (int)Math.Floor(point[1]);
					if (sx >= 0 && sy >= 0 && sx < width && sy < height)
						result.pixels[row * newWidth + col] = source.pixels[(y + sy) * source.Width + x + sx];
				}
			}
			return result;
		}

		/// <summary>
		/// The filter flag is ignored, so sampling is always nearest-neighbour, whereas Android
		/// samples bilinearly when filter is true.
		/// </summary>
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			if (dstWidth <= 0 || dstHeight <= 0)
				throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
			if (dstWidth == src.Width && dstHeight == src.Height)
				return src;
			var result = new Bitmap(dstWidth, dstHeight, src.BitmapConfig);
			for (int row = 0; row < dstHeight; row++)
			{
				int sy = (int)((row + 0.5) * src.Height / dstHeight);
				for (int col = 0; col < dstWidth; col++)
				{
					int sx = (int)((col + 0.5) * src.Width / dstWidth);
					result.pixels[row * dstWidth + col] = src.pixels[Math.Min(sy, src.Height - 1) * src.Width + Math.Min(sx, src.Width - 1)];
				}
			}
			return result;
		}

		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			if (IsRecycled)
				throw new Java.Lang.IllegalStateException("Can't compress a recycled bitmap");
			byte[] bytes;
			// If the bitmap still holds the decoded bytes of this same format, those bytes are
			// written unchanged whatever the quality, where Android re-encodes.
			if (SourceBytes != null && SourceFormat == format)
				bytes = SourceBytes;
			else if (format == CompressFormat.Jpeg)
				bytes = ImageCodecs.EncodeJpeg(pixels, Width, Height, quality);
			else
				bytes = ImageCodecs.EncodePng(pixels, Width, Height);
			stream.Write(bytes, 0, bytes.Length);
			return true;
		}

		public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream)
		{
			return Task.Run(() => Compress(format, quality, stream));
		}

		public sealed class Config : Java.Lang.Object
		{
			readonly string name;

			Config(string name)
			{
				this.name = name;
			}
			public static Config Rgb565 { get; } = new Config("RGB_565");
			public static Config Argb8888 { get; } = new Config("ARGB_8888");

			public override string ToString()
			{
				return name;
			}
		}

		public sealed class CompressFormat : Java.Lang.Object
		{
			readonly string name;

			CompressFormat(string name)
			{
				this.name = name;
			}

			public static CompressFormat Jpeg { get; } = new CompressFormat("JPEG");
			public static CompressFormat Png { get; } = new CompressFormat("PNG");

			public override string ToString()
			{
				return name;
			}
		}

		internal static Bitmap FromDecoded(int width, int height, int[] decoded, Config config, byte[] source, CompressFormat format)
		{
			var bitmap = new Bitmap(width, height, config);
			if (decoded != null)
				Array.Copy(decoded, bitmap.pixels, Math.Min(decoded.Length, bitmap.pixels.Length));
			bitmap.SourceBytes = source;
			bitmap.SourceFormat = format;
			return bitmap;
		}
	}

	public class BitmapFactory : Java.Lang.Object
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }

			public int InSampleSize { get; set; }

			public Bitmap.Config InPreferredConfig { get; set; }

			public int OutWidth { get; set; }

			public int OutHeight { get; set; }

			public string OutMimeType { get; set; }
		}

		public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
		{
			return DecodeByteArray(data, offset, length, null);
		}

		// Null when the bytes are no image this reader knows (PNG, JPEG, GIF, BMP), as the platform answers.
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
		{
			if (data == null)
				return null;
			// An offset or length that is out of range throws a .NET exception here, not Android's
			// ArrayIndexOutOfBoundsException.
			var bytes = new byte[length];
			Array.Copy(data, offset, bytes, 0, length);
			return ImageCodecs.Decode(bytes, opts);
		}

		public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length)
		{
			return Task.Run(() => DecodeByteArray(data, offset, length, null));
		}

		public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length, Options opts)
		{
			return Task.Run(() => DecodeByteArray(data, offset, length, opts));
		}

		public static Bitmap DecodeStream(Stream @is)
		{
			return DecodeStream(@is, null, null);
		}

		/// <summary>
		/// outPadding is never filled here, whereas Android writes a nine-patch image's padding
		/// into it.
		/// </summary>
		public static Bitmap DecodeStream(Stream @is, Rect outPadding, Options opts)
		{
			if (@is == null)
				return null;
			using (var memory = new MemoryStream())
			{
				@is.CopyTo(memory);
				return ImageCodecs.Decode(memory.ToArray(), opts);
			}
		}

		public static Task<Bitmap> DecodeStreamAsync(Stream @is)
		{
			return Task.Run(() => DecodeStream(@is, null, null));
		}

		public static Bitmap DecodeFile(string pathName)
		{
			return DecodeFile(pathName, null);
		}

		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			if (pathName == null || !File.Exists(pathName))
				return null;
			return ImageCodecs.Decode(File.ReadAllBytes(pathName), opts);
		}
	}
}
