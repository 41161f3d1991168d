/*
 * Converts hex colour text into Color values and checks hex text by its length.
 */
using System;
using System.Windows.Media;

namespace Tools
{
    public class ToolsColor
    {
        public static Color HexToColor(string hexColor, Color defaultColor)
        {
            // Replace removes every '#', not only a leading one, so "#FF#0000" becomes "FF0000".
            if (hexColor.IndexOf('#') != -1)
            {
                hexColor = hexColor.Replace("#", "");
            }

            byte red = 0;
            byte green = 0;
            byte blue = 0;
            byte alpha = 0xff;

            try
            {
                // Eight digits are read as AARRGGBB. For "80FF0000" the alpha becomes 0x80, and
                // the remaining "FF0000" falls into the six-digit branch.
                if (hexColor.Length == 8)
                {
                    alpha = byte.Parse(hexColor.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                    hexColor = hexColor.Substring(2);
                }

                if (hexColor.Length == 6)
                {
                    red = byte.Parse(hexColor.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                    green = byte.Parse(hexColor.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                    blue = byte.Parse(hexColor.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
                }
                else if (hexColor.Length == 3)
                {
                    // Each shorthand digit is doubled, so "F80" gives FF, 88 and 00, an opaque
                    // colour of red 255, green 136 and blue 0.
                    red = byte.Parse(hexColor[0] + hexColor[0].ToString(), System.Globalization.NumberStyles.HexNumber);
                    green = byte.Parse(hexColor[1] + hexColor[1].ToString(), System.Globalization.NumberStyles.HexNumber);
                    blue = byte.Parse(hexColor[2] + hexColor[2].ToString(), System.Globalization.NumberStyles.HexNumber);
                }

                // Lengths other than 3, 6 or 8 skip both branches and give black at the current
                // alpha. Only a parse exception returns defaultColor.
                return Color.FromArgb(alpha, red, green, blue);
            }
            catch (Exception)
            {
                return defaultColor;
            }
        }

        public static bool IsValidHex(string hexColor)
        {
            // Only the length is checked, not the characters. An eight-digit form that HexToColor
            // accepts counts as invalid here.
            if (hexColor.StartsWith("#"))
            {
                return (hexColor.Length == 7) || (hexColor.Length == 4);
            }
            else
            {
                return (hexColor.Length == 6) || (hexColor.Length == 3);
            }
        }
    }
}
