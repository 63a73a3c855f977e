// Stand-in for the DevExpress.Utils library (namespace DevExpress.Utils), which no served package
// provides. Only the members this product calls: three-state booleans, text alignments, text
// appearance options, an image collection, tool tips, a flyout panel and a graphics cache.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }

    public enum HorzAlignment
    {
        Default,
        Near,
        Center,
        Far
    }

    public enum VertAlignment
    {
        Default,
        Top,
        Center,
        Bottom
    }

    public enum WordWrap { Default, Wrap, NoWrap }

    public enum Locations { Default, Left, Top, Right, Bottom }

    public enum FormatType { None, Numeric, DateTime, Custom }

    public enum ToolTipType { Default, Standard, SuperTip, Flyout }

    public enum ToolTipStyle { Default, WindowsXP, Windows7 }

    /// <summary>Which appearance settings are in force.</summary>
    public class AppearanceOptions
    {
        public bool UseTextOptions { get; set; }
        public bool UseFont { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBorderColor { get; set; }
        public bool UseImage { get; set; }
    }

    /// <summary>How a value is formatted for display.</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = string.Empty;
        public IFormatProvider Format { get; set; }

        public string GetDisplayText(object value)
        {
            if (value == null)
                return string.Empty;
            IFormattable formattable = value as IFormattable;
            return formattable != null && !string.IsNullOrEmpty(FormatString) ? formattable.ToString(FormatString, null) : value.ToString();
        }
    }

    /// <summary>How text is aligned.</summary>
    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }

        public VertAlignment VAlignment { get; set; }

        public WordWrap WordWrap { get; set; }

        public StringTrimming Trimming { get; set; }

        /// <summary>Returns a string format aligning text as set here.</summary>
        public StringFormat GetStringFormat()
        {
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
            format.Trimming = StringTrimming.EllipsisCharacter;
            format.Alignment = HAlignment == HorzAlignment.Center ? StringAlignment.Center : HAlignment == HorzAlignment.Far ? StringAlignment.Far : StringAlignment.Near;
            format.LineAlignment = VAlignment == VertAlignment.Top ? StringAlignment.Near : VAlignment == VertAlignment.Bottom ? StringAlignment.Far : StringAlignment.Center;
            return format;
        }
    }

    /// <summary>The appearance of an element: its colours, font and text options.</summary>
    public class AppearanceObject : ICloneable, IDisposable
    {
        private readonly AppearanceOptions _options = new AppearanceOptions();
        private readonly TextOptions _textOptions = new TextOptions();
        private Font _font;

        public static Font DefaultFont { get; set; } = Control.DefaultFont;
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color ForeColor { get; set; }
        public Color BorderColor { get; set; }
        public Image Image { get; set; }
        public Font Font { get { return _font ?? DefaultFont; } set { _font = value; } }

        public Brush GetForeBrush(GraphicsCache cache) { return cache.GetSolidBrush(ForeColor.IsEmpty ? SystemColors.ControlText : ForeColor); }

        public void DrawString(GraphicsCache cache, string text, Rectangle bounds)
        {
            using (StringFormat format = TextOptions.GetStringFormat())
            {
                if (TextOptions.WordWrap == WordWrap.Wrap)
                    format.FormatFlags &= ~StringFormatFlags.NoWrap;
                cache.Graphics.DrawString(text ?? string.Empty, Font, GetForeBrush(cache), bounds, format);
            }
        }

        public void DrawString(GraphicsCache cache, string text, Rectangle bounds, Font font, StringFormat format) { cache.Graphics.DrawString(text ?? string.Empty, font, GetForeBrush(cache), bounds, format); }

        public void Assign(AppearanceObject source)
        {
            BackColor = source.BackColor; BackColor2 = source.BackColor2; ForeColor = source.ForeColor; BorderColor = source.BorderColor;
            Image = source.Image; _font = source._font;
            TextOptions.HAlignment = source.TextOptions.HAlignment; TextOptions.VAlignment = source.TextOptions.VAlignment;
            TextOptions.WordWrap = source.TextOptions.WordWrap; TextOptions.Trimming = source.TextOptions.Trimming;
            Options.UseTextOptions = source.Options.UseTextOptions; Options.UseFont = source.Options.UseFont;
            Options.UseBackColor = source.Options.UseBackColor; Options.UseForeColor = source.Options.UseForeColor;
            Options.UseBorderColor = source.Options.UseBorderColor; Options.UseImage = source.Options.UseImage;
        }

        public object Clone()
        {
            AppearanceObject copy = new AppearanceObject();
            copy.Assign(this);
            return copy;
        }

        public void Dispose() { }

        public AppearanceOptions Options
        {
            get { return _options; }
        }

        public TextOptions TextOptions
        {
            get { return _textOptions; }
        }
    }

    /// <summary>A list of images, read by index.</summary>
    public class ImageCollection : IDisposable
    {
        private readonly List<Image> _images = new List<Image>();

        public DefaultBoolean IsDpiAware { get; set; }

        public List<Image> Images
        {
            get { return _images; }
        }

        public void AddImage(Image image)
        {
            _images.Add(image);
        }

        public void Dispose()
        {
            _images.Clear();
        }
    }

    /// <summary>The appearances of an element in its normal, hovered and pressed states.</summary>
    public class StateAppearances
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
        public AppearanceObject Hovered { get; } = new AppearanceObject();
        public AppearanceObject Pressed { get; } = new AppearanceObject();
        public AppearanceObject Disabled { get; } = new AppearanceObject();
    }

    /// <summary>One line of a super tool tip.</summary>
    public class BaseToolTipItem
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public string Text { get; set; }
        public Image Image { get; set; }
        public int LeftIndent { get; set; }
    }

    public class ToolTipItem : BaseToolTipItem
    {
        public Font Font { get; set; }
        public DefaultBoolean AllowHtmlText { get; set; }
        public int MaxWidth { get; set; }
    }

    public class ToolTipTitleItem : ToolTipItem { }

    public class ToolTipSeparatorItem : BaseToolTipItem { }

    /// <summary>A tool tip made of title and text items; shown as their texts, one a line.</summary>
    public class SuperToolTip
    {
        public List<BaseToolTipItem> Items { get; } = new List<BaseToolTipItem>();
        public int MaxWidth { get; set; }
        public bool FixedTooltipWidth { get; set; }
        public DefaultBoolean AllowHtmlText { get; set; }

        public override string ToString()
        {
            List<string> lines = new List<string>();
            foreach (BaseToolTipItem item in Items)
            {
                if (!string.IsNullOrEmpty(item.Text))
                    lines.Add(item.Text);
            }
            return string.Join(Environment.NewLine, lines);
        }
    }

    public delegate void ToolTipControllerBeforeShowEventHandler(object sender, ToolTipControllerShowEventArgs e);

    /// <summary>The tool tip about to be shown for a control; handlers may change its text.</summary>
    public class ToolTipControllerShowEventArgs : EventArgs
    {
        public ToolTipControllerShowEventArgs() { }
        public ToolTipControllerShowEventArgs(Control selectedControl, string toolTip) { SelectedControl = selectedControl; ToolTip = toolTip; }
        public Control SelectedControl { get; private set; }
        public object SelectedObject { get; set; }
        public string ToolTip { get; set; }
        public string Title { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public ToolTipType ToolTipType { get; set; }
        public bool Show { get; set; } = true;
        public bool AutoHide { get; set; }
        public DefaultBoolean AllowHtmlText { get; set; }
    }

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    /// <summary>Asks which object under the mouse has a tool tip; a handler sets Info.</summary>
    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control selectedControl, object selectedObject, Point controlMousePosition) { SelectedControl = selectedControl; SelectedObject = selectedObject; ControlMousePosition = controlMousePosition; }
        public Control SelectedControl { get; private set; }
        public object SelectedObject { get; set; }
        public Point ControlMousePosition { get; private set; }
        public ToolTipControlInfo Info { get; set; }
    }

    /// <summary>The tool tip of an object: its text and the object it belongs to.</summary>
    public class ToolTipControlInfo
    {
        public ToolTipControlInfo(object obj, string text) { Object = obj; Text = text; }
        public ToolTipControlInfo(object obj, string text, string title) : this(obj, text) { Title = title; }
        public object Object { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public ToolTipType ToolTipType { get; set; }
    }

    /// <summary>
    /// Shows tool tips for controls through a WinForms tool tip. Before a tip shows, GetActiveObjectInfo
    /// may supply it and BeforeShow may change it; an empty text shows nothing.
    /// </summary>
    public class ToolTipController : Component
    {
        private static ToolTipController _defaultController;
        private readonly ToolTip _toolTip = new ToolTip();
        private bool _showingChanged;
        private ToolStripDropDown _hint;
        private Timer _hintTimer;

        public ToolTipController() { _toolTip.Popup += ToolTip_Popup; }

        public event ToolTipControllerBeforeShowEventHandler BeforeShow;
        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

        private void ToolTip_Popup(object sender, PopupEventArgs e)
        {
            if (_showingChanged || e.AssociatedControl == null)
                return;
            Control control = e.AssociatedControl;
            string text = _toolTip.GetToolTip(control);
            if (GetActiveObjectInfo != null)
            {
                var info = new ToolTipControllerGetActiveObjectInfoEventArgs(control, null, control.PointToClient(Control.MousePosition));
                GetActiveObjectInfo(this, info);
                if (info.Info != null)
                    text = info.Info.Text;
            }
            var args = new ToolTipControllerShowEventArgs(control, text);
            if (BeforeShow != null)
                BeforeShow(this, args);
            if (args.ToolTip == _toolTip.GetToolTip(control) && args.Show)
                return;
            e.Cancel = true;
            if (!args.Show || string.IsNullOrEmpty(args.ToolTip))
                return;
            _showingChanged = true;
            try { _toolTip.Show(args.ToolTip, control, control.PointToClient(Control.MousePosition), _toolTip.AutoPopDelay); }
            finally { _showingChanged = false; }
        }

        public static ToolTipController DefaultController { get { return _defaultController ?? (_defaultController = new ToolTipController()); } }
        public int InitialDelay { get { return _toolTip.InitialDelay; } set { _toolTip.InitialDelay = value; } }
        public int AutoPopDelay { get { return _toolTip.AutoPopDelay; } set { _toolTip.AutoPopDelay = value; } }
        public ToolTipType ToolTipType { get; set; }
        public ToolTipStyle ToolTipStyle { get; set; }
        public bool AllowHtmlText { get; set; }
        public bool Rounded { get; set; }
        public bool ShowBeak { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public DefaultBoolean CloseOnClick { get; set; }
        public int SuperTipMaxWidth { get; set; }

        public void SetSuperTip(Control control, SuperToolTip superTip) { _toolTip.SetToolTip(control, superTip == null ? null : superTip.ToString()); }
        public void SetToolTip(Control control, string text) { _toolTip.SetToolTip(control, text); }
        public string GetToolTip(Control control) { return _toolTip.GetToolTip(control); }
        public void HideHint() { _toolTip.RemoveAll(); HideHintCore(); }

        /// <summary>
        /// Shows the args' tool tip (its super tip's texts, else its text) at a screen point, with no
        /// control to attach to: in a small drop-down that closes on a click when CloseOnClick is set,
        /// and after AutoPopDelay when AutoHide is set.
        /// </summary>
        public void ShowHint(ToolTipControllerShowEventArgs args, Point screenPosition)
        {
            HideHintCore();
            string text = args.SuperTip != null ? args.SuperTip.ToString() : args.ToolTip;
            if (!args.Show || string.IsNullOrEmpty(text))
                return;
            ToolStripLabel label = new ToolStripLabel(text);
            if (args.SuperTip != null)
            {
                foreach (BaseToolTipItem item in args.SuperTip.Items)
                {
                    ToolTipItem textItem = item as ToolTipItem;
                    if (textItem != null && textItem.Font != null)
                        label.Font = textItem.Font;
                    if (item.Image != null)
                        label.Image = item.Image;
                }
            }
            _hint = new ToolStripDropDown { AutoClose = false };
            _hint.Items.Add(label);
            if (CloseOnClick == DefaultBoolean.True)
                label.Click += delegate { HideHintCore(); };
            if (args.AutoHide)
            {
                _hintTimer = new Timer { Interval = AutoPopDelay > 0 ? AutoPopDelay : 5000 };
                _hintTimer.Tick += delegate { HideHintCore(); };
                _hintTimer.Start();
            }
            _hint.Show(new Point(screenPosition.X + 16, screenPosition.Y + 16));
        }

        /// <summary>Closes the hint that ShowHint opened.</summary>
        public void HideHintCore()
        {
            if (_hintTimer != null)
            {
                _hintTimer.Dispose();
                _hintTimer = null;
            }
            if (_hint != null)
            {
                _hint.Close();
                _hint.Dispose();
                _hint = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                HideHintCore();
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>A panel that slides out over its owner: shown and hidden in place.</summary>
    public class FlyoutPanel : Panel
    {
        public Control OwnerControl { get; set; }
        public bool IsPopupOpen { get { return Visible; } }
        public void ShowPopup() { Visible = true; BringToFront(); }
        public void HidePopup() { Visible = false; }
    }
}

namespace DevExpress.Utils.Drawing
{
    /// <summary>A graphics with cached brushes and pens.</summary>
    public class GraphicsCache : IDisposable
    {
        private readonly Dictionary<Color, SolidBrush> _brushes = new Dictionary<Color, SolidBrush>();
        private readonly Dictionary<Color, Pen> _pens = new Dictionary<Color, Pen>();

        public GraphicsCache(Graphics graphics) { Graphics = graphics; }
        public GraphicsCache(PaintEventArgs e) : this(e.Graphics) { }

        public Graphics Graphics { get; private set; }

        public Brush GetSolidBrush(Color color)
        {
            SolidBrush brush;
            if (!_brushes.TryGetValue(color, out brush))
                _brushes[color] = brush = new SolidBrush(color);
            return brush;
        }

        public Pen GetPen(Color color)
        {
            Pen pen;
            if (!_pens.TryGetValue(color, out pen))
                _pens[color] = pen = new Pen(color);
            return pen;
        }

        public void FillRectangle(Brush brush, Rectangle rect) { Graphics.FillRectangle(brush, rect); }
        public void FillRectangle(Color color, Rectangle rect) { Graphics.FillRectangle(GetSolidBrush(color), rect); }
        public void DrawRectangle(Pen pen, Rectangle rect) { Graphics.DrawRectangle(pen, rect); }
        public void DrawString(string text, Font font, Brush brush, Rectangle rect, StringFormat format) { Graphics.DrawString(text, font, brush, rect, format); }
        public void DrawImage(Image image, Rectangle rect) { Graphics.DrawImage(image, rect); }

        public void Dispose()
        {
            foreach (SolidBrush brush in _brushes.Values)
                brush.Dispose();
            foreach (Pen pen in _pens.Values)
                pen.Dispose();
            _brushes.Clear();
            _pens.Clear();
        }
    }
}

namespace DevExpress.Utils.Editors
{
    /// <summary>Design-time converter for object-valued properties.</summary>
    public class ObjectEditorTypeConverter : TypeConverter { }

    /// <summary>Design-time editor for object-valued properties.</summary>
    public class UIObjectEditor : System.Drawing.Design.UITypeEditor { }
}

namespace DevExpress.Utils.Localization
{
    /// <summary>Gives the text for each string id; the active localizer of a kind is shared.</summary>
    public abstract class XtraLocalizer<T> where T : struct
    {
        public virtual string GetLocalizedString(T id) { return id.ToString(); }
        public static void SetActiveLocalizerProvider(DevExpress.Utils.Localization.Internal.DefaultActiveLocalizerProvider<T> provider) { }
    }
}

namespace DevExpress.Utils.Localization.Internal
{
    public class DefaultActiveLocalizerProvider<T> where T : struct
    {
        public DefaultActiveLocalizerProvider(DevExpress.Utils.Localization.XtraLocalizer<T> localizer) { }
    }
}

namespace DevExpress.Utils.Design
{
    /// <summary>Converts an object to and from its properties, shown expandable in a property grid.</summary>
    public class UniversalTypeConverterEx : ExpandableObjectConverter { }
}

namespace DevExpress.Utils.Paint
{
    /// <summary>Text drawing helpers.</summary>
    public class XPaint
    {
        public static XPaint Graphics { get; } = new XPaint();

        /// <summary>
        /// Draws the text in the bounds with the part matching highlightText (found from
        /// matchStartIndex, case-insensitive) on the highlight colour.
        /// </summary>
        public void DrawMultiColorString(GraphicsCache cache, Rectangle bounds, string text, string highlightText, AppearanceObject appearance, Color foreColor, Color highlightBackColor, bool useHotkeyPrefix, int matchStartIndex)
        {
            text = text ?? string.Empty;
            Font font = appearance != null ? appearance.Font : Control.DefaultFont;
            int start = string.IsNullOrEmpty(highlightText) || matchStartIndex < 0 ? -1 : text.IndexOf(highlightText, Math.Min(matchStartIndex, text.Length), StringComparison.CurrentCultureIgnoreCase);
            TextFormatFlags flags = TextFormatFlags.NoPadding | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | (useHotkeyPrefix ? 0 : TextFormatFlags.NoPrefix);
            if (start < 0)
            {
                TextRenderer.DrawText(cache.Graphics, text, font, bounds, foreColor, flags);
                return;
            }
            string before = text.Substring(0, start), match = text.Substring(start, highlightText.Length), after = text.Substring(start + highlightText.Length);
            int x = bounds.X;
            foreach (string part in new[] { before, match, after })
            {
                if (part.Length == 0)
                    continue;
                int width = TextRenderer.MeasureText(cache.Graphics, part, font, bounds.Size, flags).Width;
                Rectangle partBounds = new Rectangle(x, bounds.Y, Math.Max(0, Math.Min(width, bounds.Right - x)), bounds.Height);
                if (ReferenceEquals(part, match))
                    cache.FillRectangle(highlightBackColor, partBounds);
                TextRenderer.DrawText(cache.Graphics, part, font, partBounds, foreColor, flags);
                x += width;
            }
        }
    }
}

namespace DevExpress.Utils.Drawing.Animation
{
    /// <summary>A control that runs animations.</summary>
    public interface ISupportXtraAnimation
    {
        bool CanAnimate { get; }
        Control OwnerControl { get; }
    }

    /// <summary>Keeps the objects being animated; removing one stops its animations.</summary>
    public class XtraAnimator
    {
        private static readonly List<ISupportXtraAnimation> Animated = new List<ISupportXtraAnimation>();

        public static XtraAnimator Current { get; } = new XtraAnimator();
        public static int Count { get { return Animated.Count; } }
        public static void AddObject(ISupportXtraAnimation obj) { if (!Animated.Contains(obj)) Animated.Add(obj); }
        public static void RemoveObject(ISupportXtraAnimation obj) { Animated.Remove(obj); }
    }
}

namespace DevExpress.Utils.Drawing
{
    public enum ObjectState { Normal = 0, Hot = 1, Pressed = 2, Disabled = 4, Selected = 8 }

    /// <summary>What a painter draws: where, in which state, with which cache.</summary>
    public class ObjectInfoArgs
    {
        public GraphicsCache Cache { get; set; }
        public Rectangle Bounds { get; set; }
        public ObjectState State { get; set; }
        public Graphics Graphics { get { return Cache != null ? Cache.Graphics : null; } }
    }

    /// <summary>Draws one kind of object.</summary>
    public class ObjectPainter
    {
        public virtual void DrawObject(ObjectInfoArgs e) { }

        /// <summary>Draws the object with the painter on the cache.</summary>
        public static void DrawObject(GraphicsCache cache, ObjectPainter painter, ObjectInfoArgs e)
        {
            e.Cache = cache;
            painter.DrawObject(e);
        }
    }
}
