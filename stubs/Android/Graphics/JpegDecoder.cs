// Stand-in helper for Android.Graphics (Mono.Android): reads baseline JPEG images (Huffman, any chroma subsampling, restart markers) into ARGB pixels for BitmapFactory.
using System;

namespace Android.Graphics
{
	internal sealed class JpegDecoder
	{
		sealed class Huffman
		{
			public readonly int[] MaxCode = new int[18];
			public readonly int[] ValPtr = new int[17];
			public readonly int[] MinCode = new int[17];
			public byte[] Values;
		}

		sealed class Component
		{
			public int Id, H, V, Tq, Td, Ta;
			public int BlocksPerLine, BlocksPerColumn;
			public byte[] Plane;
			public int PlaneWidth;
			public int Pred;
		}

		static readonly int[] zigzag =
		{
			0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5,
			12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
			35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51,
			58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63,
		};

		static readonly float[,] cosines = MakeCosines();

		static float[,] MakeCosines()
		{
			var c = new float[8, 8];
			for (int x = 0; x < 8; x++)
				for (int u = 0; u < 8; u++)
					c[x, u] = (float)((u == 0 ? Math.Sqrt(0.125) : 0.5) * Math.Cos((2 * x + 1) * u * Math.PI / 16));
			return c;
		}

		readonly byte[] data;
		readonly int[][] quant = new int[4][];
		readonly Huffman[] dcTables = new Huffman[4];
		readonly Huffman[] acTables = new Huffman[4];
		Component[] components;
		int width, height, restartInterval, hMax, vMax;
		int pos, bitBuffer, bitCount;
		bool progressive;

		JpegDecoder(byte[] data)
		{
			this.data = data;
		}

		// The pixels of a baseline JPEG; null when the image is progressive, arithmetic-coded or broken.
		public static int[] Decode(byte[] data, out int width, out int height)
		{
			var decoder = new JpegDecoder(data);
			width = height = 0;
			try
			{
				if (!decoder.Run())
					return null;
				width = decoder.width;
				height = decoder.height;
				return decoder.Output();
			}
			catch (IndexOutOfRangeException)
			{
				return null;
			}
		}

		int ReadUInt16(int at)
		{
			return (data[at] << 8) | data[at + 1];
		}

		bool Run()
		{
			pos = 2;
			while (pos + 4 <= data.Length)
			{
				if (data[pos] != 0xFF)
				{
					pos++;
					continue;
				}
				int marker = data[pos + 1];
				if (marker == 0xFF)
				{
					pos++;
					continue;
				}
				if (marker == 0xD8 || (marker >= 0xD0 && marker <= 0xD7) || marker == 0x01)
				{
					pos += 2;
					continue;
				}
				if (marker == 0xD9)
					return components != null;
				int length = ReadUInt16(pos + 2);
				int segment = pos + 4;
				int end = pos + 2 + length;
				switch (marker)
				{
					case 0xDB:
						ReadQuantization(segment, end);
						break;
					case 0xC4:
						ReadHuffman(segment, end);
						break;
					case 0xC0:
					case 0xC1:
						ReadFrame(segment);
						break;
					case 0xC2:
					case 0xC3:
					case 0xC5:
					case 0xC6:
					case 0xC7:
					case 0xC9:
					case 0xCA:
					case 0xCB:
					case 0xCD:
					case 0xCE:
					case 0xCF:
						progressive = true;
						return false;
					case 0xDD:
						restartInterval = ReadUInt16(segment);
						break;
					case 0xDA:
						if (components == null || progressive)
							return false;
						ReadScan(segment);
						return true;
				}
				pos = end;
			}
			return false;
		}

		void ReadQuantization(int at, int end)
		{
			while (at < end)
			{
				int precision = data[at] >> 4, id = data[at] & 3;
				at++;
				var table = new int[64];
				for (int i = 0; i < 64; i++)
				{
					table[zigzag[i]] = precision == 0 ? data[at] : ReadUInt16(at);
					at += precision == 0 ? 1 : 2;
				}
				quant[id] = table;
			}
		}

		void ReadHuffman(int at, int end)
		{
			while (at < end)
			{
				int tableClass = data[at] >> 4, id = data[at] & 3;
				at++;
				var counts = new int[17];
				int total = 0;
				for (int i = 1; i <= 16; i++)
				{
					counts[i] = data[at++];
					total += counts[i];
				}
				var table = new Huffman { Values = new byte[total] };
				Array.Copy(data, at, table.Values, 0, total);
				at += total;
				int code = 0, k = 0;
				for (int length = 1; length <= 16; length++)
				{
					table.ValPtr[length] = k;
					table.MinCode[length] = code;
					code += counts[length];
					k += counts[length];
					table.MaxCode[length] = counts[length] > 0 ? code - 1 : -1;
					code <<= 1;
				}
				table.MaxCode[17] = int.MaxValue;
				if (tableClass == 0)
					dcTables[id] = table;
				else
					acTables[id] = table;
			}
		}

		void ReadFrame(int at)
		{
			height = ReadUInt16(at + 1);
			width = ReadUInt16(at + 3);
			int count = data[at + 5];
			components = new Component[count];
			for (int i = 0; i < count; i++)
			{
				int c = at + 6 + i * 3;
				components[i] = new Component { Id = data[c], H = Math.Max(1, data[c + 1] >> 4), V = Math.Max(1, data[c + 1] & 15), Tq = data[c + 2] & 3 };
				hMax = Math.Max(hMax, components[i].H);
				vMax = Math.Max(vMax, components[i].V);
			}
		}

		void ReadScan(int at)
		{
			int count = data[at];
			var scan = new Component[count];
			for (int i = 0; i < count; i++)
			{
				int id = data[at + 1 + i * 2], tables = data[at + 2 + i * 2];
				var component = Array.Find(components, c => c.Id == id) ?? components[Math.Min(i, components.Length - 1)];
				component.Td = tables >> 4;
				component.Ta = tables & 15;
				scan[i] = component;
			}
			pos = at + 1 + count * 2 + 3;
			int mcusPerLine = (width + 8 * hMax - 1) / (8 * hMax);
			int mcusPerColumn = (height + 8 * vMax - 1) / (8 * vMax);
			foreach (var c in components)
			{
				c.BlocksPerLine = mcusPerLine * c.H;
				c.BlocksPerColumn = mcusPerColumn * c.V;
				c.PlaneWidth = c.BlocksPerLine * 8;
				c.Plane = new byte[c.PlaneWidth * c.BlocksPerColumn * 8];
			}
			var block = new int[64];
			int mcu = 0, total = mcusPerLine * mcusPerColumn;
			bool single = scan.Length == 1;
			if (single)
			{
				var c = scan[0];
				int blocksWide = (width * c.H / hMax + 7) / 8, blocksHigh = (height * c.V / vMax + 7) / 8;
				total = blocksWide * blocksHigh;
				for (int n = 0; n < total; n++)
				{
					Restart(ref mcu);
					DecodeBlock(c, block);
					Store(c, block, n % blocksWide, n / blocksWide);
					mcu++;
				}
				return;
			}
			for (int n = 0; n < total; n++)
			{
				Restart(ref mcu);
				int mx = n % mcusPerLine, my = n / mcusPerLine;
				foreach (var c in scan)
					for (int v = 0; v < c.V; v++)
						for (int h = 0; h < c.H; h++)
						{
							DecodeBlock(c, block);
							Store(c, block, mx * c.H + h, my * c.V + v);
						}
				mcu++;
			}
		}

		void Restart(ref int mcu)
		{
			if (restartInterval == 0 || mcu == 0 || mcu % restartInterval != 0)
				return;
			bitCount = 0;
			bitBuffer = 0;
			while (pos + 1 < data.Length && !(data[pos] == 0xFF && data[pos + 1] >= 0xD0 && data[pos + 1] <= 0xD7))
				pos++;
			pos += 2;
			foreach (var c in components)
				c.Pred = 0;
		}

		int ReadBit()
		{
			if (bitCount == 0)
			{
				if (pos >= data.Length)
					return 0;
				int b = data[pos];
				if (b == 0xFF)
				{
					int next = pos + 1 < data.Length ? data[pos + 1] : 0;
					if (next == 0)
						pos += 2;
					else
						return 0;
				}
				else
					pos++;
				bitBuffer = b;
				bitCount = 8;
			}
			bitCount--;
			return (bitBuffer >> bitCount) & 1;
		}

		int Receive(int length)
		{
			int value = 0;
			for (int i = 0; i < length; i++)
				value = (value << 1) | ReadBit();
			return value;
		}

		static int Extend(int value, int length)
		{
			return length == 0 ? 0 : value < (1 << (length - 1)) ? value - (1 << length) + 1 : value;
		}

		int DecodeHuffman(Huffman table)
		{
			int code = ReadBit();
			int length = 1;
			while (length <= 16 && code > table.MaxCode[length])
			{
				code = (code << 1) | ReadBit();
				length++;
			}
			if (length > 16)
				return 0;
			return table.Values[table.ValPtr[length] + code - table.MinCode[length]];
		}

		void DecodeBlock(Component c, int[] block)
		{
			Array.Clear(block, 0, 64);
			var dc = dcTables[c.Td];
			var ac = acTables[c.Ta];
			var q = quant[c.Tq] ?? new int[64];
			int t = DecodeHuffman(dc);
			int diff = t == 0 ? 0 : Extend(Receive(t), t);
			c.Pred += diff;
			block[0] = c.Pred * q[0];
			for (int k = 1; k < 64;)
			{
				int rs = DecodeHuffman(ac);
				int s = rs & 15, r = rs >> 4;
				if (s == 0)
				{
					if (r != 15)
						break;
					k += 16;
					continue;
				}
				k += r;
				if (k > 63)
					break;
				int z = zigzag[k];
				block[z] = Extend(Receive(s), s) * q[z];
				k++;
			}
		}

		void Store(Component c, int[] block, int bx, int by)
		{
			if (bx >= c.BlocksPerLine || by >= c.BlocksPerColumn)
				return;
			var temp = new float[64];
			for (int y = 0; y < 8; y++)
				for (int x = 0; x < 8; x++)
				{
					float sum = 0;
					for (int u = 0; u < 8; u++)
						sum += cosines[x, u] * block[y * 8 + u];
					temp[y * 8 + x] = sum;
				}
			for (int x = 0; x < 8; x++)
				for (int y = 0; y < 8; y++)
				{
					float sum = 0;
					for (int v = 0; v < 8; v++)
						sum += cosines[y, v] * temp[v * 8 + x];
					int value = (int)Math.Round(sum + 128);
					c.Plane[(by * 8 + y) * c.PlaneWidth + bx * 8 + x] = (byte)Math.Max(0, Math.Min(255, value));
				}
		}

		int Sample(Component c, int x, int y)
		{
			int sx = x * c.H / hMax, sy = y * c.V / vMax;
			return c.Plane[sy * c.PlaneWidth + sx];
		}

		int[] Output()
		{
			var pixels = new int[width * height];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int r, g, b;
					if (components.Length >= 3)
					{
						float luma = Sample(components[0], x, y), cb = Sample(components[1], x, y) - 128, cr = Sample(components[2], x, y) - 128;
						r = Clamp(luma + 1.402f * cr);
						g = Clamp(luma - 0.344136f * cb - 0.714136f * cr);
						b = Clamp(luma + 1.772f * cb);
					}
					else
						r = g = b = Sample(components[0], x, y);
					pixels[y * width + x] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;
				}
			}
			return pixels;
		}

		static int Clamp(float value)
		{
			return (int)Math.Max(0, Math.Min(255, Math.Round(value)));
		}
	}
}
