/*
 * Converts between System.Drawing icons and images and the COM IPictureDisp type. Icons and
 * bitmaps go through the native OleCreatePictureIndirect with a hand-built PICTDESC. The other
 * conversion pair uses protected static helpers that become reachable by deriving from AxHost.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using stdole;
using Cursor = System.Windows.Forms.Cursor;

namespace PrineNex.Common.Utils
{
    public class IQPictureDispConverter : AxHost
    {
        /// <summary>
        /// Static and not readonly, because the native call takes the interface id by ref.
        /// </summary>
        public static Guid iPictureDispGuid = typeof(IPictureDisp).GUID;
        private static readonly HandleCollector handleCollector = new HandleCollector("Icon handles", 1000);
        /// <summary>
        /// PreserveSig = false turns a failing HRESULT into an exception and returns the picture
        /// directly. fOwn set to true lets the created picture own the handle passed in.
        /// </summary>
        [DllImport("OleAut32.dll", ExactSpelling = true, PreserveSig = false)]
        private static extern IPictureDisp OleCreatePictureIndirect([MarshalAs(UnmanagedType.AsAny)] object picdesc, ref Guid iid, bool fOwn);

        /// <summary>
        /// Sequential classes that mirror the native PICTDESC: struct size, picture type, then the
        /// union members for that type, padded with unused fields.
        /// </summary>
        private static class PICTDESC
        {
            public const short PICTYPE_UNINITIALIZED = -1;
            public const short PICTYPE_NONE = 0;
            public const short PICTYPE_BITMAP = 1;
            public const short PICTYPE_METAFILE = 2;
            public const short PICTYPE_ICON = 3;
            public const short PICTYPE_ENHMETAFILE = 4;

            [StructLayout(LayoutKind.Sequential)]
            public class Icon
            {
                internal int cbSizeOfStruct = Marshal.SizeOf(typeof(Icon));
                internal int picType = PICTYPE_ICON;
                internal IntPtr hicon = IntPtr.Zero;
                internal int unused1;
                internal int unused2;

                internal Icon(System.Drawing.Icon icon)
                {
                    // Goes through ToBitmap, so the handle is a new HICON built from the bitmap
                    // form of the icon.
                    hicon = icon.ToBitmap().GetHicon();
                }
            }

            [StructLayout(LayoutKind.Sequential)]
            public class Bitmap
            {
                internal int cbSizeOfStruct = Marshal.SizeOf(typeof(Bitmap));
                internal int picType = PICTYPE_BITMAP;
                internal IntPtr hbitmap = IntPtr.Zero;
                internal IntPtr hpal = IntPtr.Zero;
                internal int unused;

                internal Bitmap(System.Drawing.Bitmap bitmap)
                {
                    this.hbitmap = bitmap.GetHbitmap();
                }
            }
        }

        public static IPictureDisp ToIPictureDisp(System.Drawing.Icon icon)
        {
            return OleCreatePictureIndirect(new PICTDESC.Icon(icon), ref iPictureDispGuid, true);
        }
        /// <summary>
        /// Private, so the class is used only through its static members.
        /// </summary>
        private IQPictureDispConverter()
            : base("")
        { }
        public static IPictureDisp ImageToPictureDisp(System.Drawing.Image image)
        {
            return (IPictureDisp)GetIPictureDispFromPicture(image);
        }
        public static System.Drawing.Image PictureDispToImage(IPictureDisp pictureDisp)
        {
            return GetPictureFromIPicture(pictureDisp);
        }
        public static IPictureDisp ToIPictureDisp(System.Drawing.Image image)
        {
            // An image that is not a Bitmap is first copied into a new Bitmap, so that GetHbitmap
            // can produce a GDI handle.
            return OleCreatePictureIndirect(new PICTDESC.Bitmap(image as System.Drawing.Bitmap ?? new System.Drawing.Bitmap(image)), ref iPictureDispGuid, true);
        }
    }
}
