// Stand-in helper for Android.Graphics (Mono.Android): the image reading and writing behind BitmapFactory and Bitmap.Compress, handed on to the stb image packages.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace Android.Graphics
{
	internal static class ImageCodecs
	{
		public static Bitmap Decode(byte[] bytes, BitmapFactory.Options opts)
		{
			ImageInfo? info;
			using (var stream = new MemoryStream(bytes))
				info = ImageInfo.FromStream(stream);
			if (info == null || info.Value.Width <= 0 || info.Value.Height <= 0)
				return null;
			int width = info.Value.Width, height = info.Value.Height;
			bool png = bytes.Length > 3 && bytes[0] == 0x89 && bytes[1] == 'P';
			bool jpeg = bytes.Length > 3 && bytes[0] == 0xFF && bytes[1] == 0xD8;
			// InSampleSize is used as given, so 3 divides each side by 3. Android rounds it down
			// to a power of two, giving 2.
			int sample = opts == null ? 1 : Math.Max(1, opts.InSampleSize);
			if (opts != null)
			{
				opts.OutWidth = width / sample;
				opts.OutHeight = height / sample;
				opts.OutMimeType = png ? "image/png" : jpeg ? "image/jpeg" : "image/" + (bytes[0] == 'G' ? "gif" : "bmp");
				if (opts.InJustDecodeBounds)
					return null;
			}
			var image = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			var pixels = new int[width * height];
			for (int i = 0; i < pixels.Length; i++)
			{
				int p = i * 4;
				pixels[i] = (image.Data[p + 3] << 24) | (image.Data[p] << 16) | (image.Data[p + 1] << 8) | image.Data[p + 2];
			}
			var config = opts != null && opts.InPreferredConfig != null ? opts.InPreferredConfig : Bitmap.Config.Argb8888;
			var format = png ? Bitmap.CompressFormat.Png : jpeg ? Bitmap.CompressFormat.Jpeg : null;
			var bitmap = Bitmap.FromDecoded(width, height, pixels, config, bytes, format);
			if (sample > 1)
				bitmap = Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, width / sample), Math.Max(1, height / sample), false);
			return bitmap;
		}

		public static byte[] EncodePng(int[] pixels, int width, int height)
		{
			var output = new MemoryStream();
			new ImageWriter().WritePng(ToRgba(pixels), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, output);
			return output.ToArray();
		}

		public static byte[] EncodeJpeg(int[] pixels, int width, int height, int quality)
		{
			var output = new MemoryStream();
			new ImageWriter().WriteJpg(ToRgba(pixels), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, output, quality);
			return output.ToArray();
		}

		static byte[] ToRgba(int[] pixels)
		{
			var data = new byte[pixels.Length * 4];
			for (int i = 0; i < pixels.Length; i++)
			{
				data[i * 4] = (byte)(pixels[i] >> 16);
				data[i * 4 + 1] = (byte)(pixels[i] >> 8);
				data[i * 4 + 2] = (byte)pixels[i];
				data[i * 4 + 3] = (byte)(pixels[i] >> 24);
			}
			return data;
		}
	}
}
