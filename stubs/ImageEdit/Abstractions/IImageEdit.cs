// Stand-in for Plugin.ImageEdit.Abstractions.IImageEdit and IEditableImage (Plugin.ImageEdit): an image to crop, resize and encode.
using System;
using System.Threading.Tasks;

namespace Plugin.ImageEdit.Abstractions
{
	public interface IImageEdit
	{
		Task<IEditableImage> CreateImageAsync(byte[] imageArray);
	}

	public interface IEditableImage : IDisposable
	{
		int Width { get; }

		int Height { get; }

		IEditableImage Crop(int x, int y, int width, int height);

		IEditableImage Resize(int width, int height);

		byte[] ToJpeg(float quality = 90);
	}
}
