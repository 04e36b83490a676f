// Stand-in for Android.Media.ExifInterface and Orientation (Mono.Android): reads the EXIF orientation of a JPEG file.
using System;
using System.IO;

namespace Android.Media
{
	public class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";

		readonly int? orientation;

		public ExifInterface(string filename)
		{
			using (var stream = File.OpenRead(filename))
				orientation = ReadOrientation(stream);
		}

		public int GetAttributeInt(string tag, int defaultValue)
		{
			// Only the orientation is read, so any other tag gives the default, where the real
			// class reads all standard EXIF tags.
			if (tag == TagOrientation && orientation.HasValue)
				return orientation.Value;
			return defaultValue;
		}

		// JPEG: find the APP1 "Exif" segment, then tag 0x0112 in IFD0.
		static int? ReadOrientation(Stream stream)
		{
			var reader = new BinaryReader(stream);
			// Only JPEG is parsed here; the real class also reads other image formats.
			if (stream.Length < 4 || reader.ReadByte() != 0xFF || reader.ReadByte() != 0xD8)
				return null;
			while (stream.Position + 4 <= stream.Length)
			{
				if (reader.ReadByte() != 0xFF)
					return null;
				int marker = reader.ReadByte();
				int length = reader.ReadByte() << 8 | reader.ReadByte();
				if (marker == 0xDA || length < 2)
					return null;
				long next = stream.Position + length - 2;
				if (marker == 0xE1 && length >= 16)
				{
					var header = reader.ReadBytes(6);
					if (header[0] == 'E' && header[1] == 'x' && header[2] == 'i' && header[3] == 'f')
					{
						long tiff = stream.Position;
						var order = reader.ReadBytes(2);
						bool little = order[0] == 'I';
						Func<int, long> read = size =>
						{
							var bytes = reader.ReadBytes(size);
							long value = 0;
							for (int i = 0; i < size; i++)
								value |= (long)bytes[little ? i : size - 1 - i] << (8 * i);
							return value;
						};
						read(2);
						long ifd = read(4);
						stream.Position = tiff + ifd;
						long count = read(2);
						for (int i = 0; i < count; i++)
						{
							long tag = read(2);
							read(2);
							read(4);
							long value = read(2);
							read(2);
							if (tag == 0x0112)
								return (int)value;
						}
						return null;
					}
				}
				stream.Position = next;
			}
			return null;
		}
	}

	public enum Orientation
	{
		Undefined = 0,
		Normal = 1,
		FlipHorizontal = 2,
		Rotate180 = 3,
		FlipVertical = 4,
		Transpose = 5,
		Rotate90 = 6,
		Transverse = 7,
		Rotate270 = 8,
	}
}
