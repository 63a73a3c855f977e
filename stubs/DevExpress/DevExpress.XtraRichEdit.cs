// Stand-in for the DevExpress.XtraRichEdit library (namespace DevExpress.XtraRichEdit and its
// sub-namespaces), which no served package provides. Only the members this product calls: a rich
// text editor on a WinForms RichTextBox and a document server converting plain text, RTF and
// HTML. The document server keeps the text only (formatting is not carried over), writes RTF and
// HTML of that text, and reads the text out of RTF and HTML.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Export;
using DevExpress.XtraRichEdit.Export.Html;

namespace DevExpress.XtraRichEdit
{
    public enum RichEditViewType { PrintLayout, Draft, Simple }

    public enum RichEditScrollbarVisibility { Auto, Visible, Hidden }

    public enum DragDropMode { Standard, Manual }

    public enum DocumentFormat { Undefined, PlainText, Rtf, Html, OpenXml }

    public class BeforeExportEventArgs : EventArgs
    {
        public BeforeExportEventArgs(DocumentExporterOptions options) { Options = options; }
        public DocumentExporterOptions Options { get; private set; }
    }

    public delegate void BeforeExportEventHandler(object sender, BeforeExportEventArgs e);

    public class RichEditUnhandledExceptionEventArgs : EventArgs
    {
        public RichEditUnhandledExceptionEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void RichEditUnhandledExceptionEventHandler(object sender, RichEditUnhandledExceptionEventArgs e);

    /// <summary>The context menu the editor is about to show.</summary>
    public class RichEditPopupMenu
    {
        public bool Visible { get; set; } = true;
        public List<object> Items { get; } = new List<object>();
        public void HidePopup() { Visible = false; }
    }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(RichEditPopupMenu menu) { Menu = menu; }
        public RichEditPopupMenu Menu { get; set; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class ScrollbarOptions
    {
        public RichEditScrollbarVisibility Visibility { get; set; }
    }

    public class RichEditControlOptions
    {
        public ScrollbarOptions HorizontalScrollbar { get; } = new ScrollbarOptions();
        public ScrollbarOptions VerticalScrollbar { get; } = new ScrollbarOptions();
    }

    public class RichEditView
    {
        private readonly RichEditControl _owner;
        internal RichEditView(RichEditControl owner) { _owner = owner; }
        public float ZoomFactor { get { return _owner.ZoomFactor; } set { _owner.ZoomFactor = value; } }
        public Color BackColor { get { return _owner.BackColor; } set { _owner.BackColor = value; } }
    }

    public class RichEditViewRepository
    {
        internal RichEditViewRepository(RichEditControl owner) { SimpleView = new RichEditView(owner); DraftView = SimpleView; PrintLayoutView = SimpleView; }
        public RichEditView SimpleView { get; private set; }
        public RichEditView DraftView { get; private set; }
        public RichEditView PrintLayoutView { get; private set; }
    }

    /// <summary>A rich text editor: a RichTextBox with the editor's document, options and events.</summary>
    public class RichEditControl : RichTextBox
    {
        private readonly RichEditControlOptions _options = new RichEditControlOptions();
        private RichEditViewRepository _views;
        private Document _document;
        private BorderStyles _borderStyle;

        public RichEditControl() { _document = new Document(this); }

        public RichEditControlOptions Options { get { return _options; } }
        public RichEditViewRepository Views { get { return _views ?? (_views = new RichEditViewRepository(this)); } }
        public RichEditView ActiveView { get { return Views.SimpleView; } }
        public RichEditViewType ActiveViewType { get; set; }
        public DragDropMode DragDropMode { get; set; }
        public Document Document { get { return _document; } }
        public int VerticalScrollPosition { get; set; }
        public new BorderStyles BorderStyle { get { return _borderStyle; } set { _borderStyle = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D; } }
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event EventHandler EmptyDocumentCreated;
        public event EventHandler DocumentLoaded;
        public event BeforeExportEventHandler BeforeExport;
        public event RichEditUnhandledExceptionEventHandler UnhandledException;
        public event EventHandler RtfTextChanged;

        /// <summary>The text as RTF; text that the box cannot read as RTF is taken as its plain text.</summary>
        public string RtfText
        {
            get
            {
                OnBeforeExport(new RtfDocumentExporterOptions());
                return Rtf;
            }
            set
            {
                try
                {
                    Rtf = value ?? string.Empty;
                }
                catch (ArgumentException)
                {
                    Text = RtfConverter.ToPlainText(value);
                }
                OnDocumentLoaded();
            }
        }

        public string HtmlText
        {
            get
            {
                HtmlDocumentExporterOptions options = new HtmlDocumentExporterOptions();
                OnBeforeExport(options);
                return RtfConverter.ToHtml(Text, Font.Name, options.CssPropertiesExportType);
            }
            set { Text = RtfConverter.HtmlToPlainText(value); OnDocumentLoaded(); }
        }

        public void CreateNewDocument() { CreateNewDocument(false); }

        /// <summary>Clears the text and tells EmptyDocumentCreated.</summary>
        public void CreateNewDocument(bool raiseDocumentClosing)
        {
            Clear();
            _document = new Document(this);
            if (EmptyDocumentCreated != null)
                EmptyDocumentCreated(this, EventArgs.Empty);
        }

        protected virtual void OnDocumentLoaded()
        {
            if (DocumentLoaded != null)
                DocumentLoaded(this, EventArgs.Empty);
        }

        protected virtual void OnBeforeExport(DocumentExporterOptions options)
        {
            if (BeforeExport != null)
                BeforeExport(this, new BeforeExportEventArgs(options));
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (RtfTextChanged != null)
                RtfTextChanged(this, e);
        }

        /// <summary>A right click asks PopupMenuShowing first; a hidden menu is not shown.</summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                PopupMenuShowingEventArgs args = new PopupMenuShowingEventArgs(new RichEditPopupMenu());
                if (PopupMenuShowing != null)
                    PopupMenuShowing(this, args);
                if (!args.Menu.Visible)
                    return;
            }
            base.OnMouseUp(e);
        }

        /// <summary>Shows the text in a print preview.</summary>
        public void ShowPrintPreview()
        {
            try
            {
                using (PrintDocument document = RtfConverter.CreatePrintDocument(Text, Font))
                using (PrintPreviewDialog dialog = new PrintPreviewDialog { Document = document })
                    dialog.ShowDialog(FindForm());
            }
            catch (Exception ex)
            {
                RichEditUnhandledExceptionEventArgs args = new RichEditUnhandledExceptionEventArgs(ex);
                if (UnhandledException != null)
                    UnhandledException(this, args);
                if (!args.Handled)
                    throw;
            }
        }

        public void Print()
        {
            using (PrintDocument document = RtfConverter.CreatePrintDocument(Text, Font))
                document.Print();
        }
    }

    /// <summary>Converts between plain text, RTF and HTML without a control.</summary>
    public class RichEditDocumentServer : IDisposable
    {
        private string _text = string.Empty;

        public RichEditDocumentServer() { Document = new Document(null); }

        public Document Document { get; private set; }
        public event BeforeExportEventHandler BeforeExport;

        public string Text
        {
            get { return _text; }
            set { _text = (value ?? string.Empty).Replace("\r\n", "\n"); }
        }

        public string RtfText
        {
            get
            {
                OnBeforeExport(new RtfDocumentExporterOptions());
                return RtfConverter.FromPlainText(_text, Document.DefaultCharacterProperties.FontName);
            }
            set { Text = RtfConverter.ToPlainText(value); }
        }

        public string HtmlText
        {
            get
            {
                HtmlDocumentExporterOptions options = new HtmlDocumentExporterOptions();
                OnBeforeExport(options);
                return RtfConverter.ToHtml(_text, Document.DefaultCharacterProperties.FontName, options.CssPropertiesExportType);
            }
            set { Text = RtfConverter.HtmlToPlainText(value); }
        }

        public void CreateNewDocument() { _text = string.Empty; }

        protected virtual void OnBeforeExport(DocumentExporterOptions options)
        {
            if (BeforeExport != null)
                BeforeExport(this, new BeforeExportEventArgs(options));
        }

        public void Dispose() { }
    }

    /// <summary>The text conversions of the editor and the document server.</summary>
    internal static class RtfConverter
    {
        private static readonly HashSet<string> SkippedDestinations = new HashSet<string>
        {
            "fonttbl", "colortbl", "stylesheet", "info", "pict", "object", "header", "footer", "headerl", "headerr",
            "footerl", "footerr", "footnote", "generator", "listtable", "listoverridetable", "rsidtbl", "themedata",
            "colorschememapping", "latentstyles", "datastore", "xmlnstbl", "mmathPr", "pgdsctbl", "filetbl", "revtbl"
        };

        /// <summary>Reads the text out of RTF: paragraphs and line breaks become new lines, escapes become their characters.</summary>
        public static string ToPlainText(string rtf)
        {
            if (string.IsNullOrEmpty(rtf))
                return string.Empty;
            if (!rtf.TrimStart().StartsWith("{\\rtf", StringComparison.Ordinal))
                return rtf;
            StringBuilder text = new StringBuilder();
            Stack<bool> skipStack = new Stack<bool>();
            bool skip = false;
            int ucSkip = 1;
            int pendingSkip = 0;
            Encoding codePage = Encoding.GetEncoding(1252);
            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '{')
                {
                    skipStack.Push(skip);
                    continue;
                }
                if (c == '}')
                {
                    skip = skipStack.Count > 0 && skipStack.Pop();
                    continue;
                }
                if (c == '\r' || c == '\n')
                    continue;
                if (c != '\\')
                {
                    if (pendingSkip > 0)
                        pendingSkip--;
                    else if (!skip)
                        text.Append(c);
                    continue;
                }
                if (++i >= rtf.Length)
                    break;
                c = rtf[i];
                if (c == '\\' || c == '{' || c == '}')
                {
                    if (!skip)
                        text.Append(c);
                    continue;
                }
                if (c == '*')
                {
                    skip = true;
                    continue;
                }
                if (c == '\'')
                {
                    int code;
                    if (i + 2 < rtf.Length && int.TryParse(rtf.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                    {
                        i += 2;
                        if (pendingSkip > 0)
                            pendingSkip--;
                        else if (!skip)
                            text.Append(codePage.GetString(new[] { (byte)code }));
                    }
                    continue;
                }
                if (c == '~')
                {
                    if (!skip)
                        text.Append('\u00A0');
                    continue;
                }
                if (!char.IsLetter(c))
                    continue;
                int start = i;
                while (i < rtf.Length && char.IsLetter(rtf[i]))
                    i++;
                string word = rtf.Substring(start, i - start);
                int paramStart = i;
                if (i < rtf.Length && rtf[i] == '-')
                    i++;
                while (i < rtf.Length && char.IsDigit(rtf[i]))
                    i++;
                string param = rtf.Substring(paramStart, i - paramStart);
                if (i < rtf.Length && rtf[i] != ' ')
                    i--;
                if (SkippedDestinations.Contains(word))
                {
                    skip = true;
                    continue;
                }
                if (skip)
                    continue;
                switch (word)
                {
                    case "par":
                    case "line":
                        text.Append('\n');
                        break;
                    case "tab":
                        text.Append('\t');
                        break;
                    case "uc":
                        int.TryParse(param, out ucSkip);
                        break;
                    case "u":
                        int code;
                        if (int.TryParse(param, out code))
                        {
                            text.Append((char)(code < 0 ? code + 65536 : code));
                            pendingSkip = ucSkip;
                        }
                        break;
                    case "emdash": text.Append('\u2014'); break;
                    case "endash": text.Append('\u2013'); break;
                    case "bullet": text.Append('\u2022'); break;
                    case "lquote": text.Append('\u2018'); break;
                    case "rquote": text.Append('\u2019'); break;
                    case "ldblquote": text.Append('\u201C'); break;
                    case "rdblquote": text.Append('\u201D'); break;
                }
            }
            return text.ToString().TrimEnd('\n');
        }

        /// <summary>Writes the text as RTF in the given font: a paragraph per line, other than ASCII as \u escapes.</summary>
        public static string FromPlainText(string text, string fontName)
        {
            StringBuilder rtf = new StringBuilder();
            rtf.Append("{\\rtf1\\ansi\\ansicpg1252\\deff0{\\fonttbl{\\f0 ").Append(string.IsNullOrEmpty(fontName) ? "Arial" : fontName).Append(";}}\\uc1\\pard\\f0\\fs20 ");
            foreach (char c in text ?? string.Empty)
            {
                switch (c)
                {
                    case '\\': rtf.Append("\\\\"); break;
                    case '{': rtf.Append("\\{"); break;
                    case '}': rtf.Append("\\}"); break;
                    case '\r': break;
                    case '\n': rtf.Append("\\par\r\n"); break;
                    case '\t': rtf.Append("\\tab "); break;
                    default:
                        if (c < 128)
                            rtf.Append(c);
                        else
                            rtf.Append("\\u").Append(((short)c).ToString(CultureInfo.InvariantCulture)).Append('?');
                        break;
                }
            }
            rtf.Append("\\par\r\n}");
            return rtf.ToString();
        }

        /// <summary>Writes the text as an HTML page: one paragraph per line, the font set inline or in a style block.</summary>
        public static string ToHtml(string text, string fontName, CssPropertiesExportType exportType)
        {
            string css = "font-family:" + (string.IsNullOrEmpty(fontName) ? "Arial" : fontName) + ";font-size:10pt;margin:0pt";
            StringBuilder html = new StringBuilder();
            html.Append("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
            html.Append("<style type=\"text/css\">");
            if (exportType != CssPropertiesExportType.Inline)
                html.Append(".cs1{").Append(css).Append("}");
            html.Append("</style></head><body>");
            foreach (string line in (text ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
            {
                html.Append(exportType == CssPropertiesExportType.Inline ? "<p style=\"" + css + "\">" : "<p class=\"cs1\">");
                html.Append(line.Length == 0 ? "&nbsp;" : line.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;"));
                html.Append("</p>");
            }
            html.Append("</body></html>");
            return html.ToString();
        }

        /// <summary>Reads the text out of HTML: paragraphs and breaks become new lines, entities their characters.</summary>
        public static string HtmlToPlainText(string html)
        {
            if (string.IsNullOrEmpty(html))
                return string.Empty;
            string body = Regex.Replace(html, @"<(head|style|script)[^>]*>.*?</\1>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            body = Regex.Replace(body, @"\s*[\r\n]+\s*", " ");
            body = Regex.Replace(body, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            body = Regex.Replace(body, @"</(p|div|li|tr|h[1-6])>", "\n", RegexOptions.IgnoreCase);
            body = Regex.Replace(body, @"<[^>]+>", string.Empty);
            body = WebUtility.HtmlDecode(body).Replace('\u00A0', ' ');
            string[] lines = body.Split('\n');
            for (int i = 0; i < lines.Length; i++)
                lines[i] = lines[i].Trim();
            return string.Join("\n", lines).TrimEnd('\n');
        }

        /// <summary>A print document printing the text line by line over as many pages as it takes.</summary>
        public static PrintDocument CreatePrintDocument(string text, Font font)
        {
            PrintDocument document = new PrintDocument();
            string remaining = text ?? string.Empty;
            document.BeginPrint += (s, e) => remaining = text ?? string.Empty;
            document.PrintPage += (s, e) =>
            {
                int chars, lines;
                e.Graphics.MeasureString(remaining, font, e.MarginBounds.Size, StringFormat.GenericTypographic, out chars, out lines);
                e.Graphics.DrawString(remaining.Substring(0, chars), font, Brushes.Black, e.MarginBounds, StringFormat.GenericTypographic);
                remaining = remaining.Substring(chars);
                e.HasMorePages = remaining.Length > 0 && chars > 0;
            };
            return document;
        }
    }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    public class DocumentRange
    {
        internal DocumentRange(int start, int length) { Start = start; Length = length; }
        public int Start { get; private set; }
        public int Length { get; private set; }
    }

    /// <summary>Font settings of a part of the document.</summary>
    public class CharacterProperties
    {
        public string FontName { get; set; }
        public float? FontSize { get; set; }
        public bool? Bold { get; set; }
        public bool? Italic { get; set; }
        public Color? ForeColor { get; set; }
        internal DocumentRange Range { get; set; }
    }

    /// <summary>The document of an editor (its text) or of a document server.</summary>
    public class Document
    {
        private readonly RichTextBox _box;

        internal Document(RichTextBox box) { _box = box; DefaultCharacterProperties = new CharacterProperties { FontName = box != null ? box.Font.Name : "Arial" }; }

        public CharacterProperties DefaultCharacterProperties { get; private set; }
        public bool IsEmpty { get { return _box == null || _box.TextLength == 0; } }
        public DocumentRange Range { get { return new DocumentRange(0, _box == null ? 0 : _box.TextLength); } }
        public string Text { get { return _box == null ? string.Empty : _box.Text; } }

        public CharacterProperties BeginUpdateCharacters(DocumentRange range) { return new CharacterProperties { Range = range }; }

        /// <summary>Applies the set font settings to the range.</summary>
        public void EndUpdateCharacters(CharacterProperties properties)
        {
            if (_box == null || properties.Range == null || properties.Range.Length == 0)
                return;
            int selectionStart = _box.SelectionStart, selectionLength = _box.SelectionLength;
            _box.Select(properties.Range.Start, properties.Range.Length);
            Font font = _box.SelectionFont ?? _box.Font;
            FontStyle style = font.Style;
            if (properties.Bold.HasValue)
                style = properties.Bold.Value ? style | FontStyle.Bold : style & ~FontStyle.Bold;
            if (properties.Italic.HasValue)
                style = properties.Italic.Value ? style | FontStyle.Italic : style & ~FontStyle.Italic;
            _box.SelectionFont = new Font(properties.FontName ?? font.Name, properties.FontSize ?? font.Size, style);
            if (properties.ForeColor.HasValue)
                _box.SelectionColor = properties.ForeColor.Value;
            _box.Select(selectionStart, selectionLength);
        }
    }
}

namespace DevExpress.XtraRichEdit.Export
{
    public class DocumentExporterOptions { }

    public class RtfCompatibilityOptions
    {
        public bool DuplicateObjectAsMetafile { get; set; }
    }

    public class RtfDocumentExporterOptions : DocumentExporterOptions
    {
        public RtfCompatibilityOptions Compatibility { get; } = new RtfCompatibilityOptions();
    }

    public class HtmlDocumentExporterOptions : DocumentExporterOptions
    {
        public CssPropertiesExportType CssPropertiesExportType { get; set; } = CssPropertiesExportType.Style;
    }
}

namespace DevExpress.XtraRichEdit.Export.Html
{
    public enum CssPropertiesExportType { Style, Link, Inline }
}

namespace DevExpress.XtraRichEdit.Localization
{
    public enum XtraRichEditStringId { Msg_InvalidNumber, Msg_InvalidFontSize, Msg_DocumentLoadError, Msg_Loading, Msg_UnsupportedFormat, Caption_PageHeader, Caption_PageFooter, Menu_Cut, Menu_Copy, Menu_Paste, MenuCmd_Undo, MenuCmd_Redo, MenuCmd_Print, MenuCmd_PrintPreview }

    public class XtraRichEditLocalizer : DevExpress.Utils.Localization.XtraLocalizer<XtraRichEditStringId>
    {
        private static XtraRichEditLocalizer _active = new XtraRichEditLocalizer();
        public static XtraRichEditLocalizer Active { get { return _active; } set { _active = value ?? new XtraRichEditLocalizer(); } }
    }
}

namespace DevExpress.XtraRichEdit.UI
{
    /// <summary>The ribbon page with the formatting commands of a rich text editor.</summary>
    public class HomeRibbonPage : DevExpress.XtraBars.Ribbon.RibbonPage { }

    /// <summary>Connects the ribbon's formatting commands to a rich text editor.</summary>
    public class RichEditBarController : Component
    {
        public RichEditBarController() { }
        public RichEditBarController(IContainer container) { container.Add(this); }
        public RichEditControl RichEditControl { get; set; }
        public System.Collections.Generic.List<DevExpress.XtraBars.BarItem> BarItems { get; } = new System.Collections.Generic.List<DevExpress.XtraBars.BarItem>();
    }
}
