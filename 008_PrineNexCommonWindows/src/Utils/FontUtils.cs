using System.Drawing;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Utils
{
    /// <summary>
    /// The fonts of the user interface.
    /// </summary>
    public static class FontUtils
    {
        private static Font _defaultFont;

        /// <summary>
        /// Gets the font the controls use: the system's message box font, else the control default.
        /// </summary>
        public static Font DefaultFont
        {
            get { return _defaultFont ?? (_defaultFont = SystemFonts.MessageBoxFont ?? Control.DefaultFont); }
        }
    }
}
