// Stand-in for ExifLib.ExifReader and ExifTags (ExifLib): reads tags of the first IFD of a JPEG's EXIF block.
using System;
using System.Collections.Generic;
using System.IO;

namespace ExifLib
{
	public enum ExifTags : ushort
	{
		Orientation = 0x0112,
	}

	public sealed class ExifReader : IDisposable
	{
		readonly Dictionary<ushort, ushort> shortTags = new Dictionary<ushort, ushort>();

		/// <summary>Reads the EXIF block of a JPEG stream; throws when the stream is not a JPEG with EXIF data.</summary>
		public ExifReader(Stream stream)
		{
			var reader = new BinaryReader(stream);
			if (reader.ReadByte() != 0xFF || reader.ReadByte() != 0xD8)
				throw new ExifLibException("File is not a valid JPEG");
			while (true)
			{
				if (stream.Position + 4 > stream.Length || reader.ReadByte() != 0xFF)
					throw new ExifLibException("Unable to locate EXIF content");
				int marker = reader.ReadByte();
				int length = reader.ReadByte() << 8 | reader.ReadByte();
				if (marker == 0xDA || length < 2)
					throw new ExifLibException("Unable to locate EXIF content");
				long next = stream.Position + length - 2;
				if (marker == 0xE1)
				{
					var header = reader.ReadBytes(6);
					if (header.Length == 6 && header[0] == 'E' && header[1] == 'x' && header[2] == 'i' && header[3] == 'f')
					{
						ReadIfd0(reader, stream.Position);
						return;
					}
				}
				stream.Position = next;
			}
		}

		/// <summary>
		/// Only SHORT (type 3) entries of the first IFD are kept, so other tags give false here,
		/// unlike ExifLib, which also reads the EXIF and GPS sub-IFDs and other value types.
		/// </summary>
		void ReadIfd0(BinaryReader reader, long tiffStart)
		{
			var stream = reader.BaseStream;
			stream.Position = tiffStart;
			var order = reader.ReadBytes(2);
			bool little = order[0] == 'I';
			Func<int, uint> read = size =>
			{
				var bytes = reader.ReadBytes(size);
				uint value = 0;
				for (int i = 0; i < size; i++)
					value |= (uint)bytes[little ? i : size - 1 - i] << (8 * i);
				return value;
			};
			read(2);
			uint ifd = read(4);
			stream.Position = tiffStart + ifd;
			uint count = read(2);
			for (int i = 0; i < count; i++)
			{
				var tag = (ushort)read(2);
				var type = read(2);
				read(4);
				if (type == 3)
				{
					shortTags[tag] = (ushort)read(2);
					read(2);
				}
				else
					read(4);
			}
		}

		public bool GetTagValue<T>(ExifTags tag, out T result)
		{
			ushort value;
			if (typeof(T) == typeof(ushort) && shortTags.TryGetValue((ushort)tag, out value))
			{
				result = (T)(object)value;
				return true;
			}
			result = default(T);
			return false;
		}

		public void Dispose()
		{
		}
	}

	public sealed class ExifLibException : Exception
	{
		public ExifLibException(string message) : base(message)
		{
		}
	}
}
