using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;

namespace PrineNex.Common.Windows.Properties
{
    /// <summary>
    /// The images and icons embedded in this assembly (Properties/Resources.resx), read by name.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new ResourceManager("PrineNex.Common.Windows.Properties.Resources", typeof(Resources).Assembly);
                }
                return _resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        private static Bitmap GetBitmap(string name)
        {
            return new Bitmap(new MemoryStream((byte[])ResourceManager.GetObject(name, Culture)));
        }

        private static Icon GetIcon(string name)
        {
            return new Icon(new MemoryStream((byte[])ResourceManager.GetObject(name, Culture)));
        }

        internal static Bitmap Calendar_Share
        {
            get { return GetBitmap("Calendar_Share"); }
        }

        internal static Bitmap Camera
        {
            get { return GetBitmap("Camera"); }
        }

        internal static Bitmap Collapse_All
        {
            get { return GetBitmap("Collapse_All"); }
        }

        internal static Bitmap Expand_All
        {
            get { return GetBitmap("Expand_All"); }
        }

        internal static Bitmap Field
        {
            get { return GetBitmap("Field"); }
        }

        internal static Bitmap Folder
        {
            get { return GetBitmap("Folder"); }
        }

        internal static Icon Help
        {
            get { return GetIcon("Help"); }
        }

        internal static Icon legend_blue
        {
            get { return GetIcon("legend_blue"); }
        }

        internal static Icon legend_gray
        {
            get { return GetIcon("legend_gray"); }
        }

        internal static Icon legend_green
        {
            get { return GetIcon("legend_green"); }
        }

        internal static Icon legend_greenGray
        {
            get { return GetIcon("legend_greenGray"); }
        }

        internal static Icon legend_lightBlue
        {
            get { return GetIcon("legend_lightBlue"); }
        }

        internal static Icon legend_lightGreen
        {
            get { return GetIcon("legend_lightGreen"); }
        }

        internal static Icon legend_orange
        {
            get { return GetIcon("legend_orange"); }
        }

        internal static Icon legend_red
        {
            get { return GetIcon("legend_red"); }
        }

        internal static Icon legend_sand
        {
            get { return GetIcon("legend_sand"); }
        }

        internal static Icon legend_yellow
        {
            get { return GetIcon("legend_yellow"); }
        }

        internal static Bitmap Line
        {
            get { return GetBitmap("Line"); }
        }

        internal static Bitmap navigate_close
        {
            get { return GetBitmap("navigate_close"); }
        }

        internal static Bitmap navigate_open
        {
            get { return GetBitmap("navigate_open"); }
        }

        internal static Bitmap print
        {
            get { return GetBitmap("print"); }
        }

        internal static Bitmap rb_Delete_small
        {
            get { return GetBitmap("rb_Delete_small"); }
        }

        internal static Bitmap rb_Move_Down_small
        {
            get { return GetBitmap("rb_Move_Down_small"); }
        }

        internal static Bitmap rb_Move_Up_small
        {
            get { return GetBitmap("rb_Move_Up_small"); }
        }

        internal static Bitmap Resource
        {
            get { return GetBitmap("Resource"); }
        }

        internal static Bitmap Room
        {
            get { return GetBitmap("Room"); }
        }

        internal static Bitmap User
        {
            get { return GetBitmap("User"); }
        }

        internal static Bitmap Users
        {
            get { return GetBitmap("Users"); }
        }

        internal static Bitmap x2
        {
            get { return GetBitmap("x2"); }
        }
    }
}
