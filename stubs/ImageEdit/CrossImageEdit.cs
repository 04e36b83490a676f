// Stand-in for Plugin.ImageEdit.CrossImageEdit (Plugin.ImageEdit): the Android image editor, working on the platform's Bitmap.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Plugin.ImageEdit.Abstractions;

namespace Plugin.ImageEdit
{
	public static class CrossImageEdit
	{
		public static IImageEdit Current { get; } = new BitmapImageEdit();

		sealed class BitmapImageEdit : IImageEdit
		{
			public Task<IEditableImage> CreateImageAsync(byte[] imageArray)
			{
				return Task.Run(() =>
				{
					var bitmap = BitmapFactory.DecodeByteArray(imageArray, 0, imageArray.Length);
					if (bitmap == null)
						throw new ArgumentException("The bytes are not an image this device can read.", nameof(imageArray));
					return (IEditableImage)new EditableBitmap(bitmap);
				});
			}
		}

		sealed class EditableBitmap : IEditableImage
		{
			Bitmap bitmap;

			public EditableBitmap(Bitmap bitmap)
			{
				this.bitmap = bitmap;
			}

			public int Width
			{
				get { return bitmap.Width; }
			}

			public int Height
			{
				get { return bitmap.Height; }
			}

			void Replace(Bitmap next)
			{
				if (next != bitmap)
					bitmap.Recycle();
				bitmap = next;
			}

			public IEditableImage Crop(int x, int y, int width, int height)
			{
				Replace(Bitmap.CreateBitmap(bitmap, x, y, width, height));
				return this;
			}

			public IEditableImage Resize(int width, int height)
			{
				Replace(Bitmap.CreateScaledBitmap(bitmap, width, height, true));
				return this;
			}

			public byte[] ToJpeg(float quality = 90)
			{
				using (var stream = new MemoryStream())
				{
					bitmap.Compress(Bitmap.CompressFormat.Jpeg, (int)quality, stream);
					return stream.ToArray();
				}
			}

			public void Dispose()
			{
				bitmap.Recycle();
			}
		}
	}
}
