/*
 * Parses a six-digit hex color into red, green and blue integers. RGBFromHex first drops every
 * character that is not a hex digit, so a '#' prefix or spaces are ignored. It then splits the six
 * remaining digits into three two-digit channels and wraps them in the immutable ColorBalance;
 * null, empty or any other digit count throws InvalidOperationException.
 */
using System;
using System.Text;
using System.Globalization;

namespace Kontur.Elba.Mobile.Core.UI
{
    public class UIColorHelpers
    {
        public static ColorBalance RGBFromHex(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                throw new InvalidOperationException();
            }

            // Example: "#FF8000" keeps "FF8000" and yields 255, 128, 0. "0xFF8000" keeps the
            // leading 0 but drops the x, which leaves seven digits, so it throws.
            var hexString = new StringBuilder();
            foreach (var ch in hex)
            {
                if (ch >= '0' && ch <= '9' ||
                    ch >= 'A' && ch <= 'F' ||
                    ch >= 'a' && ch <= 'f')
                {
                    hexString.Append(ch);
                }
            }
            hex = hexString.ToString();
            if (hex.Length != 6)
            {
                throw new InvalidOperationException();
            }

            int red, green, blue;

            red = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            green = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            blue = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);

            return new ColorBalance(red, green, blue);
        }

        public class ColorBalance
        {
            public ColorBalance(int r, int g, int b)
            {
                Red = r;
                Green = g;
                Blue = b;
            }

            public int Red { get; private set; }

            public int Green { get; private set; }

            public int Blue { get; private set; }
        }
    }
}
