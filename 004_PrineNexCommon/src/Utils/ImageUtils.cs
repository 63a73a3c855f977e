/*
 * Image helpers built on System.Drawing. They make a placeholder tile showing a text's initials on
 * a random colour, and square thumbnails from serialized image bytes re-encoded as PNG. They also
 * resize proportionally or exactly, rotate by EXIF orientation, and merge images side by side. The
 * byte-array ResizeImage deserializes, crops and scales through ResizeAndCropToRectangle, then
 * serializes. New bitmaps that are returned are left to the caller to dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;

namespace PrineNex.Common.Utils
{
    public class ImageUtils
    {
        /// <summary>
        /// Fills the whole width-by-height bitmap with one random colour, then centres up to two
        /// uppercase letters in white at a 50-point font. For "red fox" the letters are "RF".
        /// </summary>
        public static Image GetImageFromString(string text, int width, int height)
        {
            var bitmap = new Bitmap(width, height);

            var word = GetTextStartingLetters(text);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.TextRenderingHint = TextRenderingHint.AntiAlias;
                using (var brush = GetRandomBrush())
                {
                    g.FillRectangle(brush, 0, 0, width, height);
                }
                var format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                g.DrawString(word, new Font("Monospace", 50),
                        Brushes.White,
                        new RectangleF(0, 0, width, height), format);
            }
            return bitmap;
        }
        public static byte[] ResizeImage(byte[] imageRaw, int maxSize)
        {
            Size size;
            return ResizeImage(imageRaw,maxSize,out size);
        }
        /// <summary>
        /// The returned size is always maxSize by maxSize, because the crop step always draws into
        /// a square bitmap of that side.
        /// </summary>
        public static byte[] ResizeImage(byte[] imageRaw, int maxSize, out Size size) {
            using (var image = BinaryUtils.DeserializeImage(imageRaw))
            {
                using (var croppedImage = ResizeAndCropToRectangle(image, maxSize))
                {
                    size = croppedImage.Size;
                    return BinaryUtils.SerializeImage(croppedImage, ImageFormat.Png);
                }
            }
        }
        /// <summary>
        /// When the aspect ratio is kept, the smaller scale factor is used so the result fits
        /// inside size. For 800×600 into 200×200 the factors are 0.25 and 0.333, so 0.25 is used
        /// and the result is 200×150. An image already at size is returned as the same instance,
        /// not a copy.
        /// </summary>
        public static Image ResizeImage(Image image, Size size, bool preserveAspectRatio = true)
        {
            if (!image.Size.Equals(size))
            {
                int newWidth;
                int newHeight;
                if (preserveAspectRatio)
                {
                    var originalWidth = image.Width;
                    var originalHeight = image.Height;
                    var percentWidth = (float)size.Width / (float)originalWidth;
                    var percentHeight = (float)size.Height / (float)originalHeight;
                    var percent = percentHeight < percentWidth ? percentHeight : percentWidth;
                    newWidth = (int)(originalWidth * percent);
                    newHeight = (int)(originalHeight * percent);
                }
                else
                {
                    newWidth = size.Width;
                    newHeight = size.Height;
                }
                var newImage = new Bitmap(newWidth, newHeight);
                using (var graphicsHandle = Graphics.FromImage(newImage))
                {
                    graphicsHandle.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphicsHandle.DrawImage(image, 0, 0, newWidth, newHeight);
                }
                return newImage;
            }
            return image;
        }

        /// <summary>
        /// Rotates the image in place from its orientation property and stops at the first rotation
        /// applied. Other orientation values, such as mirrored ones, leave the image untouched.
        /// </summary>
        public static void UpdateImageOrientation(Image image)
        {
            foreach (var prop in image.PropertyItems)
            {
                // 0x0112 is the EXIF Orientation tag; only the first byte of its value is read.
                if (prop.Id == 0x0112 || prop.Id == 5029 || prop.Id == 0x0112)
                {
                    var val = prop.Value[0];
                    if (val == 6) // rotate 90
                    {
                        image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        return;
                    }
                    if (val == 8) // rotate 270
                    {
                        image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        return;
                    }
                    if (val == 3) // rotate 180
                    {
                        image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        return;
                    }
                }
            }
        }

        public static Image MergeImages(List<Image> bitmaps)
        {
            // With nothing to merge, a 1×1 bitmap is returned, since a Bitmap cannot be
            // zero-sized.
            if (bitmaps == null || bitmaps.Count() == 0)
            {
                return new Bitmap(1, 1);
            }
            int lag = 2;
            // Images sit two pixels apart. Widths 10, 20 and 30 give 12 + 22 + 32 - 2 = 64, where
            // the final subtraction drops the gap after the last image.
            int resultWidth = bitmaps.Sum(b => b.Width + lag) - lag;
            int resultHeight = bitmaps.Max(b => b.Height);
            Image result = new Bitmap(resultWidth, resultHeight);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                g.TextRenderingHint = TextRenderingHint.AntiAlias;
                g.Clear(Color.Transparent);
                var offset = 0;

                foreach (Image itm in bitmaps)
                {
                    g.DrawImage(itm, new Rectangle(offset, 0, itm.Width, itm.Height));
                    offset += itm.Width + lag;
                }
            }
            return result;
        }

        public static Image ResizeAndCropToRectangle(Image image, int size)
        {
            var bitmap = new Bitmap(size, size);
            bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            // x is the shorter side, and y and yd centre an x-by-x square vertically and
            // horizontally. A 400×300 image gives x 300, y 0 and yd 50, so the source rectangle
            // (50, 0, 300, 300) is scaled to size×size.
            var x = image.Width < image.Height ? image.Width : image.Height;
            var y = (Math.Abs(x - image.Height))/2;
            var yd = (Math.Abs(x - image.Width))/2;
            var destRect = new Rectangle(0, 0, size, size);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                using (var wrapMode = new ImageAttributes())
                {
                    // Mirroring pixels past the source edge keeps high-quality interpolation from
                    // blending transparent border pixels into the thumbnail's edges.
                    wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, yd, y, x, x, GraphicsUnit.Pixel, wrapMode);
                }
            }
            return bitmap;
        }
        private static string GetTextStartingLetters(string text)
        {
            // Two non-empty leading words give their first letters; otherwise the result is the
            // first one or two characters. An empty string gives "??", and a null text throws at
            // Split.
            var words = text.Split(' ');
            if (words.Length >= 2 && words[0].Length >= 1 && words[1].Length >= 1)
                return new string(new[] { words[0][0], words[1][0] }).ToUpper();
            if (text.Length > 1)
                return text.Substring(0, 2).ToUpper();
            if (text.Length == 1)
                return text.Substring(0, 1).ToUpper();
            return "??";
        }

        private static SolidBrush GetRandomBrush()
        {
            // Seeded from the current millisecond (0–999), so calls within the same millisecond
            // get the same colour. Each channel lies in 10–239, because Next excludes its upper
            // bound.
            var rnd = new Random(DateTime.Now.Millisecond);
            var rgb = new[]
            {
                rnd.Next(10, 240),
                rnd.Next(10, 240),
                rnd.Next(10, 240)
            };
            return new SolidBrush(Color.FromArgb(rgb[0], rgb[1], rgb[2]));
        }
    }
}
