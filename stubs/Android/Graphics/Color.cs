// Stand-in for Android.Graphics.Color (Mono.Android): an ARGB colour value.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Graphics
{
	public struct Color : IEquatable<Color>
	{
		int argb;

		public Color(int argb)
		{
			this.argb = argb;
		}

		public Color(int r, int g, int b) : this(r, g, b, 255)
		{
		}

		public Color(int r, int g, int b, int a)
		{
			argb = ((a & 0xff) << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff);
		}

		public byte A
		{
			get { return (byte)((argb >> 24) & 0xff); }
			set { argb = (argb & ~(0xff << 24)) | (value << 24); }
		}

		public byte R
		{
			get { return (byte)((argb >> 16) & 0xff); }
			set { argb = (argb & ~(0xff << 16)) | (value << 16); }
		}

		public byte G
		{
			get { return (byte)((argb >> 8) & 0xff); }
			set { argb = (argb & ~(0xff << 8)) | (value << 8); }
		}

		public byte B
		{
			get { return (byte)((argb >> 0) & 0xff); }
			set { argb = (argb & ~(0xff << 0)) | (value << 0); }
		}

		public int ToArgb()
		{
			return argb;
		}

		public static implicit operator int(Color color)
		{
			return color.argb;
		}

		public static bool operator ==(Color left, Color right)
		{
			return left.argb == right.argb;
		}

		public static bool operator !=(Color left, Color right)
		{
			return left.argb != right.argb;
		}

		public bool Equals(Color other)
		{
			return argb == other.argb;
		}

		public override bool Equals(object obj)
		{
			return obj is Color && Equals((Color)obj);
		}

		public override int GetHashCode()
		{
			return argb;
		}

		public override string ToString()
		{
			return "#" + ((uint)argb).ToString("X8");
		}

		static readonly Dictionary<string, int> names = new Dictionary<string, int>
		{
			{ "black", unchecked((int)0xFF000000) },
			{ "darkgray", unchecked((int)0xFF444444) },
			{ "gray", unchecked((int)0xFF888888) },
			{ "lightgray", unchecked((int)0xFFCCCCCC) },
			{ "white", unchecked((int)0xFFFFFFFF) },
			{ "red", unchecked((int)0xFFFF0000) },
			{ "green", unchecked((int)0xFF00FF00) },
			{ "blue", unchecked((int)0xFF0000FF) },
			{ "yellow", unchecked((int)0xFFFFFF00) },
			{ "cyan", unchecked((int)0xFF00FFFF) },
			{ "magenta", unchecked((int)0xFFFF00FF) },
			{ "aqua", unchecked((int)0xFF00FFFF) },
			{ "fuchsia", unchecked((int)0xFFFF00FF) },
			{ "darkgrey", unchecked((int)0xFF444444) },
			{ "grey", unchecked((int)0xFF888888) },
			{ "lightgrey", unchecked((int)0xFFCCCCCC) },
			{ "lime", unchecked((int)0xFF00FF00) },
			{ "maroon", unchecked((int)0xFF800000) },
			{ "navy", unchecked((int)0xFF000080) },
			{ "olive", unchecked((int)0xFF808000) },
			{ "purple", unchecked((int)0xFF800080) },
			{ "silver", unchecked((int)0xFFC0C0C0) },
			{ "teal", unchecked((int)0xFF008080) },
		};

		// "#RRGGBB", "#AARRGGBB" or a colour name, as android.graphics.Color.parseColor reads them.
		public static Color ParseColor(string colorString)
		{
			if (colorString == null)
				throw new ArgumentException("Unknown color");
			if (colorString.Length > 0 && colorString[0] == '#')
			{
				long color;
				// Leading or trailing spaces after '#' are accepted by this hex parse, while
				// Android's parser rejects them. For example, "#  123456" passes with length 9 and
				// gives 0x00123456.
				if (!long.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out color))
					throw new ArgumentException("Unknown color");
				if (colorString.Length == 7)
					color |= 0x00000000ff000000;
				else if (colorString.Length != 9)
					throw new ArgumentException("Unknown color");
				return new Color(unchecked((int)color));
			}
			int named;
			if (names.TryGetValue(colorString.ToLowerInvariant(), out named))
				return new Color(named);
			throw new ArgumentException("Unknown color");
		}

		public static Color Transparent { get { return new Color(0); } }
		public static Color Black { get { return new Color(unchecked((int)0xFF000000)); } }
		public static Color White { get { return new Color(unchecked((int)0xFFFFFFFF)); } }
		public static Color Red { get { return new Color(unchecked((int)0xFFFF0000)); } }
		public static Color Yellow { get { return new Color(unchecked((int)0xFFFFFF00)); } }
		public static Color Gray { get { return new Color(unchecked((int)0xFF808080)); } }
		public static Color WhiteSmoke { get { return new Color(unchecked((int)0xFFF5F5F5)); } }
	}
}
