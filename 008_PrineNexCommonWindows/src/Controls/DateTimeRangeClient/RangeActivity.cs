/*
 * Holds one dated, named item of a date range and paints it in one of two ways: a milestone is
 * drawn as a rotated diamond, and any other item as a SimpleBox. After either shape, it writes its
 * Name. Draw picks the shape and takes the content rectangle of Box. It shifts that rectangle
 * right by the width the diamond reports, then hands it to DrawContent. DrawContent writes the
 * text through the GraphicsWrapper with one format shared by every instance.
 */
using System;
using System.Drawing;
using PrineNex.Common.Windows.Controls.GdiLib;

namespace PrineNex.Common.Windows.Controls.DateTimeRangeClient
{
    public class RangeActivity
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Box carries the position, size, colours and margins used for drawing, and its ContentBox
        /// is where the name is written.
        /// </summary>
        public SimpleBox Box = new SimpleBox();
        public bool IsMilestone { get; set; }
        public Color PlanningColor { get; set; }
        public int MileStoneTextWidth { get; set; }
        public int MileStoneSymbolWidth { get; set; }

        private int gridLine = 1;
        private static StringFormat _textFormat;
        /// <summary>
        /// The format is static, so all instances share one object. Alignment is reset to centred
        /// on every read, which overrides any change made through another reference.
        /// </summary>
        private StringFormat textFormat
        {
            get
            {
                if (_textFormat == null)
                {
                    _textFormat = new StringFormat();
                    // Replaces the new instance with a copy of GenericTypographic, so the
                    // trimming and alignment set below stay local to this format.
                    _textFormat = (StringFormat)StringFormat.GenericTypographic.Clone();
                    _textFormat.Trimming = StringTrimming.EllipsisCharacter;
                }

                _textFormat.LineAlignment = StringAlignment.Center;
                _textFormat.Alignment = StringAlignment.Center;
  
 

                return _textFormat;
            }
        }
        public RangeActivity()
        {
            // These assignments change Box in place only because Margin is a struct-typed field of
            // SimpleBox rather than a property.
            Box.Margin.Top = 1;
            Box.Margin.Bottom = 1;
        }

        private void DrawContent(GraphicsWrapper gw, Rectangle r)
        {
            using (SolidBrush sb = new SolidBrush(Color.Black))
            {
                gw.DrawText(Name, r, textFormat);
            }
        }
        public int DrawMSSymbol(GraphicsWrapper gw, Rectangle r, bool onlyMeasure)
        {
            int size = 0;
            double sizeRatio = 0.7;
            using (SolidBrush sb = new SolidBrush(Box.BackgroundColor))
            {
                // This is the side of the square before rotation. For a box 20 high, 20 / 1.414 *
                // 0.7 truncates to 9, and the square starts 11 / 2 = 5 from the top.
                size = (int)((Box.Size.Height / Math.Sqrt(2)) * sizeRatio);

                int y = Box.Size.Height - size;
                Rectangle r0 = new Rectangle(0, y / 2, size, size);
                if (!onlyMeasure)
                {
                    // The transforms are undone in reverse order, so later drawing on gw.g uses
                    // the original coordinates again.
                    gw.g.TranslateTransform(Box.X + size, Box.Y);
                    gw.g.RotateTransform(45f);
                    gw.g.FillRectangle(sb, r0);
                    gw.g.RotateTransform(-45f);
                    gw.g.TranslateTransform(-Box.X - size, -Box.Y);

                }
                
            }
            // The reported width is the square's diagonal scaled by the same ratio: 9 * 1.414 *
            // 0.7 truncates to 8. With onlyMeasure true, the same value comes back and nothing is
            // drawn.
            return (int)((size * Math.Sqrt(2)) * sizeRatio);
        }

        public void Draw(GraphicsWrapper gw, Rectangle r)
        {
            int contentXOffset = 0;
            
            if (IsMilestone)
            {
                contentXOffset = DrawMSSymbol(gw, r, false);
            }
            else
            {
                Box.Draw(gw);
            }
            Rectangle r2 = Box.ContentBox;
            // ContentBox returns a new Rectangle, so moving r2 leaves Box unchanged.
            r2.X += contentXOffset;
            DrawContent(gw, r2);
            
        }

        public int GridLine
        {
            get
            {
                return gridLine;
            }
            set
            {
                gridLine = value;
            }
        }
    }
}
