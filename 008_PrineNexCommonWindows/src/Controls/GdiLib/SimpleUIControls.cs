/*
 * Defines a text cell and a row of cells for the UIBox tree. A cell sizes itself to its text,
 * measured inside its parent's content box, and draws that text with the wrapper's shared string
 * format. A row sets its cells' widths from a column table before updating them.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace PrineNex.Common.Windows.Controls.GdiLib
{
    internal class UICell : UIBox
    {
        public string Text { get; set; }

        public ContentAlignment alignment { get; set; }

        public bool Multiline { get; set; }

        /// <summary>
        /// Changes the wrapper's shared default format, including its FormatFlags, which then apply
        /// to any later text drawn with that format.
        /// </summary>
        private StringFormat GetStringFormat(GraphicsWrapper gw)
        {
            StringFormat format = gw.GetStringFormatFromAlignemnt(alignment);
            if (Multiline)
            {
                format.FormatFlags = StringFormatFlags.FitBlackBox;
            }
            else
            {
                format.FormatFlags = StringFormatFlags.LineLimit;
            }
            return format;
        }

        public override void Update(GraphicsWrapper gw)
        {
            base.Update(gw);
            // The cell must already have been added to a UIBox's Components; otherwise Parent is
            // null. Only Width and Height change here, and X and Y keep the values already set.
            Rectangle contentSize = Parent.ContentBox;
            StringFormat format = GetStringFormat(gw);
            RectangleF r = gw.MeasureText(Text, contentSize, format);
            Height = (int)r.Height;
            Width = (int)r.Width;
        }

        public override void Draw(GraphicsWrapper gw)
        {
            gw.DrawText(Text, ContentBox, GetStringFormat(gw));
        }
    }
    internal class UIRow : UIBox
    {
        public HorizontalAlignment Alignment { get; set; }

        public Dictionary<UICell, int> Columns = new Dictionary<UICell, int>();

        public TraceJs DataObject { get; private set; }

        public override void Update(GraphicsWrapper gw)
        {
            // Each Components entry must be a UICell that is present as a key in Columns, or the
            // lookup throws.
            for (int i = 0; i < Columns.Count && i < Components.Count; i++)
            {
                Components[i].Width = Columns[Components[i] as UICell];
            }
            base.Update(gw);
        }

        public override void Draw(GraphicsWrapper gw)
        {
            base.Draw(gw);
        }

        private void DrawEntry(GraphicsWrapper gw)
        {
        }

    }
}
