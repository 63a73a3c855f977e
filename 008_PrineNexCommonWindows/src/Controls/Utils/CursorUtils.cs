using System;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Windows.Controls.Utils
{
    /// <summary>
    /// Builds drag cursors showing what is dragged.
    /// </summary>
    public static class CursorUtils
    {
        /// <summary>
        /// A cursor of the size showing the image, or (without one) the image resource named like
        /// the dragged type, under the arrow. Without any image, or where cursors cannot be built
        /// from images, the default cursor is returned.
        /// </summary>
        public static Cursor CreateCursor(Type objectType, Image image, Size size)
        {
            if (image == null && objectType != null && IQResourceManager.ImagesResources.Contains(objectType.Name))
            {
                image = IQResourceManager.ImagesResources.GetImage(objectType.Name);
            }

            if (image == null)
            {
                return Cursors.Default;
            }

            try
            {
                using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.Clear(Color.Transparent);
                        graphics.DrawImage(image, new Rectangle(size.Width / 2, size.Height / 2, size.Width / 2, size.Height / 2));
                        Cursors.Default.Draw(graphics, new Rectangle(0, 0, size.Width / 2, size.Height / 2));
                    }

                    return new Cursor(bitmap.GetHicon());
                }
            }
            catch (Exception)
            {
                return Cursors.Default;
            }
        }
    }
}
