using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace PrineNex.Common.Windows.Controls.Utils
{
    /// <summary>
    /// Helpers for controls and their fonts.
    /// </summary>
    public static class ControlUtils
    {
        private const byte SymbolCharset = 2;
        private static readonly string[] KnownSymbolFonts = { "Symbol", "Wingdings", "Wingdings 2", "Wingdings 3", "Webdings", "Marlett", "MT Extra", "OpenSymbol" };

        /// <summary>
        /// Tells whether the font draws symbols instead of letters: its character set is the
        /// symbol set, or (where that cannot be read) it is one of the known symbol fonts.
        /// </summary>
        public static bool IsSymbolFont(Font font)
        {
            if (font == null)
            {
                throw new ArgumentNullException("font");
            }

            try
            {
                LOGFONT logFont = new LOGFONT();
                font.ToLogFont(logFont);
                if (logFont.lfCharSet == SymbolCharset)
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return Array.Exists(KnownSymbolFonts, name => string.Equals(name, font.FontFamily.Name, StringComparison.OrdinalIgnoreCase));
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private class LOGFONT
        {
            public int lfHeight;
            public int lfWidth;
            public int lfEscapement;
            public int lfOrientation;
            public int lfWeight;
            public byte lfItalic;
            public byte lfUnderline;
            public byte lfStrikeOut;
            public byte lfCharSet;
            public byte lfOutPrecision;
            public byte lfClipPrecision;
            public byte lfQuality;
            public byte lfPitchAndFamily;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string lfFaceName;
        }
    }
}
