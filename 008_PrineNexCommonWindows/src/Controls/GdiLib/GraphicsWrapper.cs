/*
 * Wraps a Graphics together with a current font, foreground colour, brush and pen, and draws and
 * measures text and rectangles with them. While alwaysDisposeResources is true, the setters
 * dispose the object they replace; GetManualResourceHandle turns that off until its handle is
 * disposed. Text calls go through one private DrawText, which falls back to the shared default
 * StringFormat. MeasureText and GetLocationFromFormat place the measured size inside the layout
 * rectangle according to its alignment. SaveState and RestoreState push and pop the style, and
 * optionally the transform, on a stack.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace PrineNex.Common.Windows.Controls.GdiLib
{
    public class GraphicsWrapper : IDisposable
    {
        /// <summary>
        /// Raises StartContext from BeginContext and EndContext from Dispose, so a using block can
        /// bracket a period of manual resource handling.
        /// </summary>
        public class DisposeContext : IDisposable
        {
            public event Action StartContext;
            public event Action EndContext;

            public DisposeContext()
            {
            }
            public void BeginContext()
            {
                if (StartContext != null)
                {
                    StartContext();
                }
            }
            #region IDisposable Members

            public void Dispose()
            {
                if (EndContext != null)
                {
                    EndContext();
                }
            }

            #endregion
        }
        private Pen foregroundPen = new Pen(Color.Black);
        private Brush foregroundBrush;
        private Stack<GraphicsWrapperState> savedStates = new Stack<GraphicsWrapperState>();

        
        private Font font;
        /// <summary>
        /// When true, each setter below disposes the previous brush, pen or font before storing the
        /// new one.
        /// </summary>
        private bool alwaysDisposeResources;
        private Graphics _g;
        private StringFormat defaultStringFormat;

        private Brush backgroundBrush;

        private DisposeContext disposeContext;

        #region Properties

        public Color Foreground
        {
            get
            {
                return ForegroundColor;
            }
            set
            {
                // Setting the colour rebuilds both the brush and the pen, so a brush assigned
                // earlier through ForegroundBrush is replaced here.
                if (alwaysDisposeResources)
                {
                    DisposeObject(ref foregroundBrush);
                    DisposeObject(ref foregroundPen);
                }

                foregroundBrush = new SolidBrush(value);
                foregroundPen = new Pen(value);
                ForegroundColor = value;
            }
        }

        public Font Font
        {
            get
            {
                return font;
            }
            set
            {
                // The previous font is disposed here, so callers must not keep using a font they
                // handed in earlier.
                if (alwaysDisposeResources)
                {
                    DisposeObject(ref font);
                }
                font = value;
            }
        }

        public Brush ForegroundBrush
        {
            get { return foregroundBrush; }
            set
            {
                if (alwaysDisposeResources)
                {
                    DisposeObject(ref foregroundBrush);
                }
                foregroundBrush = value;
            }
        }

        public Brush BackgroundBrush
        {
            get { return backgroundBrush; }
            set
            {
                if (alwaysDisposeResources)
                {
                    DisposeObject(ref backgroundBrush);
                }
                backgroundBrush = value;
            }
        }

        public Pen ForegroundPen
        {
            get { return foregroundPen; }
        }

        public Graphics g
        {
            get
            {
                return _g;
            }
        }

        public Color ForegroundColor { get; set; }
        

        #endregion

        /// <summary>
        /// The font goes straight into the field rather than through the Font setter. Foreground is
        /// assigned before alwaysDisposeResources, so that first assignment sees the field's
        /// default of false.
        /// </summary>
        public GraphicsWrapper(Graphics g, bool alwaysDisposeResources = true)
        {
            _g = g;
            Foreground = Color.Black;
            this.font = SystemFonts.DefaultFont;
            this.alwaysDisposeResources = alwaysDisposeResources;
            // A fresh StringFormat becomes the shared default, used when no format is passed and
            // by every alignment-based call.
            SetDefaultStringFormat(new StringFormat());
            ApplyHighQulityRendering();
        }

        public void SetDefaultStringFormat(StringFormat stringFormat)
        {
            defaultStringFormat = stringFormat;
        }

        public StringFormat DefaultStringFormat 
        {
            get 
            {
                return defaultStringFormat;
            }
        }

        /// <summary>
        /// A context is created, and disposal switched off, only when no context is open. Further
        /// calls return that same handle. Disposing it once turns disposal back on and clears it,
        /// so the next call starts a new context.
        /// </summary>
        public IDisposable GetManualResourceHandle()
        {
            if (disposeContext == null)
            {
                disposeContext = new DisposeContext();
                disposeContext.StartContext += new Action(disposeContext_StartContext);
                disposeContext.EndContext += new Action(disposeContext_EndContext);
                disposeContext.BeginContext();
            }
            return disposeContext;
        }

        void disposeContext_EndContext()
        {
            // This sets true regardless of the value the constructor was given.
            alwaysDisposeResources = true;
            disposeContext = null;
        }

        void disposeContext_StartContext()
        {
            alwaysDisposeResources = false;
        }

        /// <summary>
        /// These settings stay on the Graphics object passed in, so they also affect drawing done
        /// on it outside this wrapper.
        /// </summary>
        public void ApplyHighQulityRendering()
        {
            _g.SmoothingMode = SmoothingMode.HighQuality;
            _g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        }

        #region drawText

        public RectangleF MeasureText(string text, RectangleF rect, StringFormat format)
        {
            // MeasureString wraps the text within rect.Size. GetLocationFromFormat then positions
            // the result inside rect instead of leaving it at the origin.
            SizeF size = _g.MeasureString(text, Font, rect.Size, format);
            return GetLocationFromFormat(rect, size, format);
        }

        public void DrawText(string text, RectangleF rect, StringFormat format = null)
        {
            // Passing four arguments selects the private overload. Because skipMeasure is true,
            // the returned rectangle is empty and is dropped.
            DrawText(text, rect, format, true);
        }

        public TextFormatFlags TextFormatFlags { get; set; }
        public RectangleF MeasureText(string text, RectangleF rect, ContentAlignment alignment)
        {
            StringFormat format = GetStringFormatFromAlignemnt(alignment);
            return MeasureText(text, rect, format);
        }

        public RectangleF DrawText(string text, RectangleF rect, ContentAlignment alignment)
        {
            StringFormat format=GetStringFormatFromAlignemnt(alignment);
            return DrawText(text, rect, format, false);
        }

        /// <summary>
        /// Returns the shared default format itself after changing its alignment. The change
        /// therefore persists for later calls that use DefaultStringFormat or pass no format.
        /// </summary>
        public StringFormat GetStringFormatFromAlignemnt(ContentAlignment alignment)
        {
            StringFormat format = defaultStringFormat;
            format.Alignment = ContentAlignmentToStringAlignment(alignment);
            format.LineAlignment = ContentAlignmentToStringLineAlignment(alignment);
            return format;
        }

        /// <summary>
        /// Maps the column of a ContentAlignment to horizontal alignment, and any other value falls
        /// back to Near.
        /// </summary>
        StringAlignment ContentAlignmentToStringAlignment(ContentAlignment a)
        {
            switch (a)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    return StringAlignment.Near;
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    return StringAlignment.Center;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    return StringAlignment.Far;
                default:
                    return  StringAlignment.Near;
            }
        }

        /// <summary>
        /// Maps the row of a ContentAlignment to vertical alignment, again with Near as the
        /// fallback.
        /// </summary>
        StringAlignment ContentAlignmentToStringLineAlignment(ContentAlignment a)
        {
            switch (a)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    return StringAlignment.Near;
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    return StringAlignment.Center;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    return StringAlignment.Far;
                default:
                    return StringAlignment.Near;
            }
        }

        /// <summary>
        /// Draws first and then, unless skipMeasure is set, measures the same text so the caller
        /// learns where it landed.
        /// </summary>
        private RectangleF DrawText(string text, RectangleF rect, StringFormat format = null, bool skipMeasure = false)
        {
            if (format == null)
            {
                format = defaultStringFormat;
            }
            _g.DrawString(text, Font, ForegroundBrush, rect, format);
            if (skipMeasure)
            {
                return new RectangleF();
            }
            return MeasureText(text, rect, format);
        }

        /// <summary>
        /// Example: rect (10, 20, 100, 40) with size 30 x 10, centred both ways, gives x = 10 + 50
        /// - 15 = 45 and y = 20 + 20 - 5 = 35. Near keeps the rectangle's own edge.
        /// </summary>
        public RectangleF GetLocationFromFormat(RectangleF rect, SizeF size, StringFormat format)
        {
            float x = rect.Location.X;
            float y = rect.Location.Y;

            if (format.Alignment == StringAlignment.Center)
            {
                x += (rect.Width / 2) - (size.Width / 2);
            }
            else if (format.Alignment == StringAlignment.Far)
            {
                x += rect.Width - size.Width;
            }

            if (format.LineAlignment == StringAlignment.Center)
            {
                y += (rect.Height / 2) - (size.Height / 2);
            }
            else if (format.LineAlignment == StringAlignment.Far)
            {
                y += rect.Height - size.Height;
            }
            return new RectangleF(x, y, size.Width, size.Height);
        }

        public void DrawTextGDI(string text, Rectangle rect, TextFormatFlags flags)
        {
            // Only the location is mapped through the current world transform, and the size is
            // passed on unchanged. Graphics.Transform returns a copy, so TransformPoints does not
            // alter the Graphics.
            Point[] points = new Point[] { rect.Location };

            _g.Transform.TransformPoints(points);
            TextRenderer.DrawText(_g, text, Font, new Rectangle(points[0], rect.Size), ForegroundColor, flags);
        }

        public void DrawTextGDI(string text, Rectangle rect)
        {
            // Uses the TextFormatFlags property, which holds the enum's zero value until it is
            // set.
            DrawTextGDI(text, rect, TextFormatFlags);
        }

        public Size MeasureTextGDI(string text)
        {
            return TextRenderer.MeasureText(text, Font);
        }
        #endregion
        
        #region State

        /// <summary>
        /// The entry holds references, not copies. While alwaysDisposeResources is true, a later
        /// setter disposes the very brush, pen or font this entry points to. The transform is
        /// stored only when saveMatrix is true.
        /// </summary>
        public void SaveState(bool saveMatrix)
        {
            GraphicsWrapperState gws = new GraphicsWrapperState();
            savedStates.Push(gws);
            gws.Font = font;
            gws.ForegroundBrush = foregroundBrush;
            gws.ForegroundColor = ForegroundColor;
            gws.ForegroundPen = foregroundPen;
            if (saveMatrix)
            {
                gws.TranformMatrix = _g.Transform;
            }
        }

        public void SaveStyle()
        {
            SaveState(false);
        }

        public void RestoreStyle()
        {
            RestoreState(false);
        }

        /// <summary>
        /// An empty stack makes this a no-op. If restoreMatrix is true for an entry saved with
        /// saveMatrix false, the stored matrix is null and null is assigned as the Transform, so
        /// the two flags need to match.
        /// </summary>
        public void RestoreState(bool restoreMatrix)
        {
            if (savedStates.Count == 0)
            {
                return;
            }
            GraphicsWrapperState gws = savedStates.Pop();
            font = gws.Font;
            foregroundBrush = gws.ForegroundBrush;
            ForegroundColor = gws.ForegroundColor;
            foregroundPen = gws.ForegroundPen;
            if (restoreMatrix)
            {
                _g.Transform = gws.TranformMatrix;
            }
        }

        

        public void FillRectangle(RectangleF rect)
        {
            _g.FillRectangle(ForegroundBrush, rect);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Only the foreground brush, pen and font are disposed; the Graphics and BackgroundBrush
        /// are left alone.
        /// </summary>
        public void Dispose()
        {
            DisposeObject(ref foregroundBrush);
            DisposeObject(ref foregroundPen);
            DisposeObject(ref font);
        }

        /// <summary>
        /// The reference is cleared after disposal, so a second call finds it null. If Dispose
        /// throws, the exception propagates and the reference keeps its value.
        /// </summary>
        private void DisposeObject<T>(ref T obj) where T : IDisposable
        {
            try
            {
                if (obj != null)
                {
                    obj.Dispose();
                }
                obj = default(T);
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
