/*
 * Static drawing helpers for Windows Forms controls. One paints a one-pixel themed border into a
 * window's non-client area while handling a paint message. Others map StringAlignment values to
 * TextFormatFlags, read system settings (compatible text rendering default, drop shadows), total a
 * pen's dash pattern, and grow a float rectangle to whole-pixel bounds. The members share no state
 * except the cached text-rendering default.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Security.Permissions;

namespace PrineNex.Common.Internal.Drawing {
    [SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
    internal static class DrawUtil {
        /// <summary>
        /// Draws over the full window with the border color from the current visual style and sets
        /// msg.Result to zero only when a DC was obtained; the caller decides whether default
        /// processing still runs.
        /// </summary>
        public static void DrawFlatVisualStyleBorder(ref Message msg) {
            var interiorDC = msg.WParam;
            // A WParam of 1 means the whole frame is repainted; any other value is an update
            // region handle that clips the drawing below.
            if (interiorDC == (IntPtr)1) {
                // If the WParam is 1, this is a WM_NCPAINT message.  Our DC is the real DC;
                // we can draw directly onto it.
                var rect = new RECT();
                UnsafeNativeMethods.GetWindowRect(msg.HWnd, ref rect);

                var hDC = UnsafeNativeMethods.GetWindowDC(msg.HWnd);
                if (hDC != IntPtr.Zero) {
                    using (var graphics = Graphics.FromHdc(hDC))
                    using (
                        var p = new Pen(VisualStyleInformation.TextControlBorder)) {
                        // GetWindowRect gives screen coordinates, but the window DC has its origin
                        // at the window's top-left, so only the size is used; the minus one keeps
                        // the right and bottom edges inside, since DrawRectangle covers width plus
                        // one pixel.
                        graphics.DrawRectangle(p, 0, 0, (rect.right - rect.left) - 1, (rect.bottom - rect.top) - 1);
                    }
                    msg.Result = IntPtr.Zero;
                    // Released after the Graphics is disposed, so the DC is not freed while GDI+
                    // still holds it.
                    UnsafeNativeMethods.ReleaseDC(msg.HWnd, hDC);
                }
            } else {
                // If the WParam is not 1, it is a region handle.  We can still draw onto the
                // window DC directly, but we first need to intersect that cliprect with
                // our update region.
                RECT rect = new RECT();
                UnsafeNativeMethods.GetWindowRect(msg.HWnd, ref rect);

                int dcxWindow = 1;
                int dcxIntersectRgn = 128;
                // The region handle from WParam is passed so that drawing is clipped to the update
                // region.
                IntPtr hDC = UnsafeNativeMethods.GetDCEx(msg.HWnd, interiorDC, dcxIntersectRgn | dcxWindow | 0x10000);

                if (hDC != IntPtr.Zero) {
                    using (Graphics graphics = Graphics.FromHdc(hDC))
                    using (Pen p = new Pen(VisualStyleInformation.TextControlBorder)) {
                        graphics.DrawRectangle(p, 0, 0, (rect.right - rect.left) - 1, (rect.bottom - rect.top) - 1);
                    }
                    msg.Result = IntPtr.Zero;
                    UnsafeNativeMethods.ReleaseDC(msg.HWnd, hDC);
                }
            }
        }

        /// <summary>
        /// Horizontal mapping mirrored for right-to-left: Near gives Right when rightToLeft is
        /// true, and Far (the fallthrough) gives Default, which is left.
        /// </summary>
        public static TextFormatFlags ConvertTextAlignForGDI(StringAlignment align, bool rightToLeft) {
            switch (align) {
                case StringAlignment.Near:
                    return rightToLeft ? TextFormatFlags.Right : TextFormatFlags.Default;
                case StringAlignment.Center:
                    return TextFormatFlags.HorizontalCenter;
            }
            return rightToLeft ? TextFormatFlags.Default : TextFormatFlags.Right;
        }

        /// <summary>
        /// Vertical mapping; any value other than Near or Center falls through to Bottom.
        /// </summary>
        public static TextFormatFlags ConvertTextPositionForGDI(StringAlignment align) {
            switch (align) {
                case StringAlignment.Near:
                    return TextFormatFlags.Default;
                case StringAlignment.Center:
                    return TextFormatFlags.VerticalCenter;
            }
            return TextFormatFlags.Bottom;
        }

        private static bool _compatibleTextRenderingComputed = false;
        private static bool _useCompatibleTextRenderingDefault = true;
        public static bool UseCompatibleTextRenderingDefault {
            get {
                // The first read creates and disposes a temporary Button to learn the framework
                // default, then later reads return the cached value.
                if (!_compatibleTextRenderingComputed) {
                    var button = new Button();
                    _useCompatibleTextRenderingDefault = button.UseCompatibleTextRendering;
                    button.Dispose();
                    _compatibleTextRenderingComputed = true;
                }
                return _useCompatibleTextRenderingDefault;
            }
        }

        public static bool UseDropShadows {
            get {
                const int spiGetDropShadow = 0x1024;
                IntPtr pv = new IntPtr(0);
                // If the call fails the property reports false whatever pv holds.
                bool ret = UnsafeNativeMethods.SystemParametersInfo(spiGetDropShadow, 0, ref pv, 0);
                return (ret && pv.ToInt32() != 0);
            }
        }

        /// <summary>
        /// Sums the dash pattern with each entry truncated to an int, so {3.5, 2.5} gives 3 + 2 =
        /// 5; a solid pen gives 0.
        /// </summary>
        public static int GetDashLength(Pen pen) {
            int pixels = 0;
            float[] pattern = pen.DashStyle != DashStyle.Solid ? pen.DashPattern : null;

            if (pattern != null) {
                foreach (float p in pattern) {
                    pixels += (int)p;
                }
            }
            return pixels;
        }

        /// <summary>
        /// Floors the origin and widens the size by the fraction dropped, then rounds up, so the
        /// result covers the input. X = 1.3 and Width = 2.5 give X = 1 and Width = ceil(2.8) = 3,
        /// spanning 1 to 4.
        /// </summary>
        public static Rectangle CropRectangle(RectangleF r) {
            float startX = r.X;
            float startY = r.Y;

            float roundedStartX = (float)Math.Floor(startX);
            float roundedStartY = (float)Math.Floor(startY);

            float roundedWidth = startX - roundedStartX + r.Width;
            float roundedHeight = startY - roundedStartY + r.Height;

            return new Rectangle(
                (int)roundedStartX,
                (int)roundedStartY,
                (int)Math.Ceiling(roundedWidth),
                (int)Math.Ceiling(roundedHeight)
            );
        }
    }
}
