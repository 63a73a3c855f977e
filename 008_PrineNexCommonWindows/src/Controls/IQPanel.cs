/*
 * Panel that draws with double buffering and stores a border colour, which defaults to
 * transparent. OnPaint passes straight to the base Panel, and BorderColor simply reads and writes
 * its backing field.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls
{
    public class IQPanel : Panel
    {
        /// <summary>
        /// Backing field for BorderColor.
        /// </summary>
        private Color colorBorder = Color.Transparent;

        public IQPanel()
        {
            // Double buffering paints off-screen first, which reduces flicker on redraw.
            DoubleBuffered = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        [Description("Gets or sets the border color of this panel.")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Appearance")]
        [DefaultValue(typeof (Color), "Color.Transparent")]
        [TypeConverter(typeof(Color))]
        public Color BorderColor
        {
            get { return colorBorder; }
            set { colorBorder = value; }
        }
    }
}
