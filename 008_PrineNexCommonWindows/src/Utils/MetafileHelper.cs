using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Utils
{
    /// <summary>
    /// Puts drawings on the clipboard as vector graphics.
    /// </summary>
    public static class MetafileHelper
    {
        /// <summary>
        /// Records what the draw action paints into an enhanced metafile (compatible with the
        /// control's screen) and puts it on the clipboard.
        /// </summary>
        public static void CopyGDItoVectorClipboard(Control control, Action<Graphics> draw)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            if (draw == null)
            {
                throw new ArgumentNullException("draw");
            }

            using (Graphics reference = control.CreateGraphics())
            {
                IntPtr hdc = reference.GetHdc();
                Metafile metafile;
                try
                {
                    metafile = new Metafile(hdc, EmfType.EmfPlusDual);
                }
                finally
                {
                    reference.ReleaseHdc(hdc);
                }

                using (Graphics graphics = Graphics.FromImage(metafile))
                {
                    draw(graphics);
                }

                DataObject data = new DataObject();
                data.SetData(DataFormats.EnhancedMetafile, metafile);
                Clipboard.SetDataObject(data, true);
            }
        }
    }
}
