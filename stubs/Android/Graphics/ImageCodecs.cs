// Stand-in helper for Android.Graphics (Mono.Android): the image reading and writing behind BitmapFactory and Bitmap.Compress (PNG both ways, baseline JPEG both ways, GIF/BMP measured).
using System;
using System.IO;
using System.IO.Compression;

namespace Android.Graphics
{
	internal static class ImageCodecs
	{
		public static Bitmap Decode(byte[] bytes, BitmapFactory.Options opts)
		{
			int width, height;
			int[] pixels = null;
			Bitmap.CompressFormat format = null;
			string mime;
			if (IsPng(bytes))
			{
				mime = "image/png";
				format = Bitmap.CompressFormat.Png;
				if (!PngSize(bytes, out width, out height))
					return null;
				if (opts == null || !opts.InJustDecodeBounds)
					pixels = DecodePng(bytes);
			}
			else if (bytes.Length > 3 && bytes[0] == 0xFF && bytes[1] == 0xD8)
			{
				mime = "image/jpeg";
				format = Bitmap.CompressFormat.Jpeg;
				if (!JpegSize(bytes, out width, out height))
					return null;
				if (opts == null || !opts.InJustDecodeBounds)
				{
					int decodedWidth, decodedHeight;
					var decoded = JpegDecoder.Decode(bytes, out decodedWidth, out decodedHeight);
					if (decoded != null && decodedWidth == width && decodedHeight == height)
						pixels = decoded;
				}
			}
			else if (bytes.Length > 10 && bytes[0] == 'G' && bytes[1] == 'I' && bytes[2] == 'F')
			{
				mime = "image/gif";
				width = bytes[6] | (bytes[7] << 8);
				height = bytes[8] | (bytes[9] << 8);
			}
			else if (bytes.Length > 26 && bytes[0] == 'B' && bytes[1] == 'M')
			{
				mime = "image/bmp";
				width = BitConverter.ToInt32(bytes, 18);
				height = Math.Abs(BitConverter.ToInt32(bytes, 22));
			}
			else
				return null;
			if (width <= 0 || height <= 0)
				return null;
			int sample = opts == null ? 1 : Math.Max(1, opts.InSampleSize);
			if (opts != null)
			{
				opts.OutWidth = width / sample;
				opts.OutHeight = height / sample;
				opts.OutMimeType = mime;
				if (opts.InJustDecodeBounds)
					return null;
			}
			var config = opts != null && opts.InPreferredConfig != null ? opts.InPreferredConfig : Bitmap.Config.Argb8888;
			var bitmap = Bitmap.FromDecoded(width, height, pixels, config, bytes, format);
			if (sample > 1)
				bitmap = Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, width / sample), Math.Max(1, height / sample), false);
			return bitmap;
		}

		static bool IsPng(byte[] b)
		{
			return b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
		}

		static int BigEndian32(byte[] b, int i)
		{
			return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
		}

		static bool PngSize(byte[] b, out int width, out int height)
		{
			width = BigEndian32(b, 16);
			height = BigEndian32(b, 20);
			return width > 0 && height > 0;
		}

		static bool JpegSize(byte[] b, out int width, out int height)
		{
			width = height = 0;
			int i = 2;
			while (i + 9 < b.Length)
			{
				if (b[i] != 0xFF)
					return false;
				int marker = b[i + 1];
				if (marker == 0xD8 || (marker >= 0xD0 && marker <= 0xD7) || marker == 0x01)
				{
					i += 2;
					continue;
				}
				int length = (b[i + 2] << 8) | b[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = (b[i + 5] << 8) | b[i + 6];
					width = (b[i + 7] << 8) | b[i + 8];
					return width > 0 && height > 0;
				}
				i += 2 + length;
			}
			return false;
		}

		// Non-interlaced PNG of any colour type, 8 or 16 bits (and palette/grey of 1, 2, 4 bits); an interlaced image is left blank.
		static int[] DecodePng(byte[] b)
		{
			int width = 0, height = 0, bitDepth = 0, colorType = 0, interlace = 0;
			int[] palette = null;
			byte[] transparency = null;
			var idat = new MemoryStream();
			int pos = 8;
			while (pos + 8 <= b.Length)
			{
				int length = BigEndian32(b, pos);
				string type = System.Text.Encoding.ASCII.GetString(b, pos + 4, 4);
				int data = pos + 8;
				if (data + length > b.Length)
					break;
				switch (type)
				{
					case "IHDR":
						width = BigEndian32(b, data);
						height = BigEndian32(b, data + 4);
						bitDepth = b[data + 8];
						colorType = b[data + 9];
						interlace = b[data + 12];
						break;
					case "PLTE":
						palette = new int[length / 3];
						for (int i = 0; i < palette.Length; i++)
							palette[i] = unchecked((int)0xFF000000) | (b[data + i * 3] << 16) | (b[data + i * 3 + 1] << 8) | b[data + i * 3 + 2];
						break;
					case "tRNS":
						transparency = new byte[length];
						Array.Copy(b, data, transparency, 0, length);
						break;
					case "IDAT":
						idat.Write(b, data, length);
						break;
				}
				if (type == "IEND")
					break;
				pos = data + length + 4;
			}
			var pixels = new int[width * height];
			if (interlace != 0 || width <= 0 || height <= 0)
				return pixels;
			if (palette != null && transparency != null)
				for (int i = 0; i < transparency.Length && i < palette.Length; i++)
					palette[i] = (palette[i] & 0xFFFFFF) | (transparency[i] << 24);
			int channels;
			switch (colorType)
			{
				case 0: channels = 1; break;
				case 2: channels = 3; break;
				case 3: channels = 1; break;
				case 4: channels = 2; break;
				case 6: channels = 4; break;
				default: return pixels;
			}
			int bitsPerPixel = channels * bitDepth;
			int stride = (width * bitsPerPixel + 7) / 8;
			int bpp = Math.Max(1, bitsPerPixel / 8);
			byte[] raw;
			idat.Position = 0;
			using (var z = new ZLibStream(idat, CompressionMode.Decompress))
			using (var output = new MemoryStream())
			{
				try
				{
					z.CopyTo(output);
				}
				catch (InvalidDataException)
				{
					return pixels;
				}
				raw = output.ToArray();
			}
			var previous = new byte[stride];
			var line = new byte[stride];
			for (int y = 0; y < height; y++)
			{
				int start = y * (stride + 1);
				if (start + 1 + stride > raw.Length)
					break;
				int filter = raw[start];
				Array.Copy(raw, start + 1, line, 0, stride);
				for (int x = 0; x < stride; x++)
				{
					int a = x >= bpp ? line[x - bpp] : 0;
					int up = previous[x];
					int c = x >= bpp ? previous[x - bpp] : 0;
					switch (filter)
					{
						case 1: line[x] = (byte)(line[x] + a); break;
						case 2: line[x] = (byte)(line[x] + up); break;
						case 3: line[x] = (byte)(line[x] + ((a + up) >> 1)); break;
						case 4:
							int p = a + up - c, pa = Math.Abs(p - a), pb = Math.Abs(p - up), pc = Math.Abs(p - c);
							line[x] = (byte)(line[x] + (pa <= pb && pa <= pc ? a : pb <= pc ? up : c));
							break;
					}
				}
				for (int x = 0; x < width; x++)
					pixels[y * width + x] = PngPixel(line, x, colorType, bitDepth, palette, transparency);
				var swap = previous;
				previous = line;
				line = swap;
			}
			return pixels;
		}

		static int Sample(byte[] line, int index, int bitDepth)
		{
			if (bitDepth == 8)
				return line[index];
			if (bitDepth == 16)
				return line[index * 2];
			int bitIndex = index * bitDepth;
			int value = (line[bitIndex / 8] >> (8 - bitDepth - bitIndex % 8)) & ((1 << bitDepth) - 1);
			return value;
		}

		static int PngPixel(byte[] line, int x, int colorType, int bitDepth, int[] palette, byte[] transparency)
		{
			switch (colorType)
			{
				case 3:
				{
					int index = Sample(line, x, bitDepth);
					return palette != null && index < palette.Length ? palette[index] : 0;
				}
				case 0:
				{
					int g = Sample(line, x, bitDepth);
					if (bitDepth < 8)
						g = g * 255 / ((1 << bitDepth) - 1);
					return unchecked((int)0xFF000000) | (g << 16) | (g << 8) | g;
				}
				case 2:
				{
					int r = Sample(line, x * 3, bitDepth), g = Sample(line, x * 3 + 1, bitDepth), bl = Sample(line, x * 3 + 2, bitDepth);
					return unchecked((int)0xFF000000) | (r << 16) | (g << 8) | bl;
				}
				case 4:
				{
					int g = Sample(line, x * 2, bitDepth), a = Sample(line, x * 2 + 1, bitDepth);
					return (a << 24) | (g << 16) | (g << 8) | g;
				}
				default:
				{
					int r = Sample(line, x * 4, bitDepth), g = Sample(line, x * 4 + 1, bitDepth), bl = Sample(line, x * 4 + 2, bitDepth), a = Sample(line, x * 4 + 3, bitDepth);
					return (a << 24) | (r << 16) | (g << 8) | bl;
				}
			}
		}

		static readonly uint[] crcTable = MakeCrcTable();

		static uint[] MakeCrcTable()
		{
			var table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			var typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
			WriteBigEndian(s, data.Length);
			s.Write(typeBytes, 0, 4);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			foreach (var x in typeBytes)
				crc = crcTable[(crc ^ x) & 0xff] ^ (crc >> 8);
			foreach (var x in data)
				crc = crcTable[(crc ^ x) & 0xff] ^ (crc >> 8);
			WriteBigEndian(s, (int)(crc ^ 0xFFFFFFFFu));
		}

		static void WriteBigEndian(Stream s, int value)
		{
			s.WriteByte((byte)(value >> 24));
			s.WriteByte((byte)(value >> 16));
			s.WriteByte((byte)(value >> 8));
			s.WriteByte((byte)value);
		}

		public static byte[] EncodePng(int[] pixels, int width, int height)
		{
			using (var s = new MemoryStream())
			{
				s.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
				var header = new byte[13];
				header[0] = (byte)(width >> 24); header[1] = (byte)(width >> 16); header[2] = (byte)(width >> 8); header[3] = (byte)width;
				header[4] = (byte)(height >> 24); header[5] = (byte)(height >> 16); header[6] = (byte)(height >> 8); header[7] = (byte)height;
				header[8] = 8;
				header[9] = 6;
				WriteChunk(s, "IHDR", header);
				using (var compressed = new MemoryStream())
				{
					using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
					{
						var line = new byte[1 + width * 4];
						for (int y = 0; y < height; y++)
						{
							line[0] = 0;
							for (int x = 0; x < width; x++)
							{
								int p = pixels[y * width + x];
								line[1 + x * 4] = (byte)(p >> 16);
								line[2 + x * 4] = (byte)(p >> 8);
								line[3 + x * 4] = (byte)p;
								line[4 + x * 4] = (byte)(p >> 24);
							}
							z.Write(line, 0, line.Length);
						}
					}
					WriteChunk(s, "IDAT", compressed.ToArray());
				}
				WriteChunk(s, "IEND", new byte[0]);
				return s.ToArray();
			}
		}

		// --- baseline JPEG writer (YCbCr 4:4:4, one flat Huffman code per table) ---

		static readonly int[] zigzag =
		{
			0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5,
			12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
			35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51,
			58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63,
		};

		static readonly int[] lumaQuant =
		{
			16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55,
			14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
			18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92,
			49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99,
		};

		static readonly int[] chromaQuant =
		{
			17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99,
			24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99,
		};

		sealed class BitWriter
		{
			readonly Stream s;
			int buffer;
			int count;

			public BitWriter(Stream s)
			{
				this.s = s;
			}

			public void Write(int code, int length)
			{
				for (int i = length - 1; i >= 0; i--)
				{
					buffer = (buffer << 1) | ((code >> i) & 1);
					count++;
					if (count == 8)
					{
						s.WriteByte((byte)buffer);
						if (buffer == 0xFF)
							s.WriteByte(0);
						buffer = 0;
						count = 0;
					}
				}
			}

			public void Flush()
			{
				while (count != 0)
					Write(1, 1);
			}
		}

		// DC symbols 0..11 get 4-bit codes; AC symbols (EOB, ZRL and every run/size pair) get 8-bit codes.
		static byte[] dcSymbols = MakeDcSymbols();
		static byte[] acSymbols = MakeAcSymbols();

		static byte[] MakeDcSymbols()
		{
			var s = new byte[12];
			for (int i = 0; i < 12; i++)
				s[i] = (byte)i;
			return s;
		}

		static byte[] MakeAcSymbols()
		{
			var s = new byte[162];
			int n = 0;
			s[n++] = 0x00;
			s[n++] = 0xF0;
			for (int run = 0; run < 16; run++)
				for (int size = 1; size <= 10; size++)
					s[n++] = (byte)((run << 4) | size);
			return s;
		}

		static int CodeOf(byte[] symbols, int symbol)
		{
			return Array.IndexOf(symbols, (byte)symbol);
		}

		static int BitSize(int value)
		{
			value = Math.Abs(value);
			int size = 0;
			while (value != 0)
			{
				size++;
				value >>= 1;
			}
			return size;
		}

		public static byte[] EncodeJpeg(int[] pixels, int width, int height, int quality)
		{
			quality = Math.Max(1, Math.Min(100, quality));
			int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
			var lq = new int[64];
			var cq = new int[64];
			for (int i = 0; i < 64; i++)
			{
				lq[i] = Math.Max(1, Math.Min(255, (lumaQuant[i] * scale + 50) / 100));
				cq[i] = Math.Max(1, Math.Min(255, (chromaQuant[i] * scale + 50) / 100));
			}
			using (var s = new MemoryStream())
			{
				s.Write(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 }, 0, 20);
				foreach (var table in new[] { lq, cq })
				{
					s.WriteByte(0xFF); s.WriteByte(0xDB); s.WriteByte(0); s.WriteByte(67);
					s.WriteByte((byte)(table == lq ? 0 : 1));
					for (int i = 0; i < 64; i++)
						s.WriteByte((byte)table[zigzag[i]]);
				}
				s.Write(new byte[] { 0xFF, 0xC0, 0, 17, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 }, 0, 19);
				WriteHuffmanTable(s, 0x00, 4, dcSymbols);
				WriteHuffmanTable(s, 0x10, 8, acSymbols);
				s.Write(new byte[] { 0xFF, 0xDA, 0, 12, 3, 1, 0x00, 2, 0x00, 3, 0x00, 0, 63, 0 }, 0, 14);
				var bits = new BitWriter(s);
				var blockY = new float[64];
				var blockCb = new float[64];
				var blockCr = new float[64];
				int prevY = 0, prevCb = 0, prevCr = 0;
				for (int by = 0; by < height; by += 8)
				{
					for (int bx = 0; bx < width; bx += 8)
					{
						for (int i = 0; i < 64; i++)
						{
							int x = Math.Min(bx + (i & 7), width - 1), y = Math.Min(by + (i >> 3), height - 1);
							int p = pixels[y * width + x];
							int alpha = (p >> 24) & 0xff;
							float r = ((p >> 16) & 0xff) * alpha / 255f + 255 - alpha;
							float g = ((p >> 8) & 0xff) * alpha / 255f + 255 - alpha;
							float b = (p & 0xff) * alpha / 255f + 255 - alpha;
							blockY[i] = 0.299f * r + 0.587f * g + 0.114f * b - 128;
							blockCb[i] = -0.168736f * r - 0.331264f * g + 0.5f * b;
							blockCr[i] = 0.5f * r - 0.418688f * g - 0.081312f * b;
						}
						prevY = EncodeBlock(bits, blockY, lq, prevY);
						prevCb = EncodeBlock(bits, blockCb, cq, prevCb);
						prevCr = EncodeBlock(bits, blockCr, cq, prevCr);
					}
				}
				bits.Flush();
				s.WriteByte(0xFF);
				s.WriteByte(0xD9);
				return s.ToArray();
			}
		}

		static void WriteHuffmanTable(Stream s, int classAndId, int codeLength, byte[] symbols)
		{
			int length = 2 + 1 + 16 + symbols.Length;
			s.WriteByte(0xFF); s.WriteByte(0xC4); s.WriteByte((byte)(length >> 8)); s.WriteByte((byte)length);
			s.WriteByte((byte)classAndId);
			for (int i = 1; i <= 16; i++)
				s.WriteByte((byte)(i == codeLength ? symbols.Length : 0));
			s.Write(symbols, 0, symbols.Length);
		}

		static readonly float[,] cosines = MakeCosines();

		static float[,] MakeCosines()
		{
			var c = new float[8, 8];
			for (int u = 0; u < 8; u++)
				for (int x = 0; x < 8; x++)
					c[u, x] = (float)((u == 0 ? Math.Sqrt(0.125) : 0.5) * Math.Cos((2 * x + 1) * u * Math.PI / 16));
			return c;
		}

		static int EncodeBlock(BitWriter bits, float[] block, int[] quant, int previousDc)
		{
			var temp = new float[64];
			var coefficients = new int[64];
			for (int y = 0; y < 8; y++)
				for (int u = 0; u < 8; u++)
				{
					float sum = 0;
					for (int x = 0; x < 8; x++)
						sum += cosines[u, x] * block[y * 8 + x];
					temp[y * 8 + u] = sum;
				}
			for (int v = 0; v < 8; v++)
				for (int u = 0; u < 8; u++)
				{
					float sum = 0;
					for (int y = 0; y < 8; y++)
						sum += cosines[v, y] * temp[y * 8 + u];
					coefficients[v * 8 + u] = (int)Math.Round(sum / quant[v * 8 + u]);
				}
			int dc = coefficients[0];
			int diff = dc - previousDc;
			int size = BitSize(diff);
			bits.Write(CodeOf(dcSymbols, size), 4);
			if (size > 0)
				bits.Write(diff < 0 ? diff + (1 << size) - 1 : diff, size);
			int run = 0;
			for (int i = 1; i < 64; i++)
			{
				int value = coefficients[zigzag[i]];
				if (value == 0)
				{
					run++;
					continue;
				}
				while (run > 15)
				{
					bits.Write(CodeOf(acSymbols, 0xF0), 8);
					run -= 16;
				}
				if (BitSize(value) > 10)
					value = value < 0 ? -1023 : 1023;
				size = BitSize(value);
				bits.Write(CodeOf(acSymbols, (run << 4) | size), 8);
				bits.Write(value < 0 ? value + (1 << size) - 1 : value, size);
				run = 0;
			}
			if (run > 0)
				bits.Write(CodeOf(acSymbols, 0x00), 8);
			return dc;
		}
	}
}
