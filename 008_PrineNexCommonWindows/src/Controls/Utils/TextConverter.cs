using System.Text.RegularExpressions;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Export;
using DevExpress.XtraRichEdit.Export.Html;

namespace PrineNex.Common.Windows.Controls.Utils {
    /// <summary>
    /// All conversions go through one shared static document server, so they are not thread safe
    /// and each call overwrites the previous content.
    /// </summary>
    public class TextConverter
    {
        private static RichEditDocumentServer _converter;

        private static RichEditDocumentServer Converter
        {
            get
            {
                if (_converter == null)
                {
                    _converter = new RichEditDocumentServer();
                    // The handler runs before every export so HTML output uses inline CSS.
                    _converter.BeforeExport += converter_BeforeExport;
                    _converter.Document.DefaultCharacterProperties.FontName = "Arial";
                }
                return _converter;
            }
        }

        /// <summary>
        /// Converts HTML formatted text to RTF
        /// </summary>
        /// <param name="htmlText"></param>
        /// <returns></returns>
        public static string HTMLToRTF(string htmlText)
        {
            Converter.HtmlText = htmlText;
            // The default font is set again after loading, which affects only text added later; it
            // does not change the RTF that was just loaded.
            Converter.Document.DefaultCharacterProperties.FontName = "Arial";
            return Converter.RtfText;
        }

        /// <summary>
        /// Converts RTF formatted string to HTML
        /// </summary>
        /// <param name="rtf"></param>
        /// <returns></returns>
        public static string RTFToHTML(string rtf)
        {
            Converter.RtfText = rtf;

            // Singleline lets the dot match newlines; the greedy group runs up to the last closing
            // tag.
            const string styleTagResultPattern = @"\<style.*?\>(.*)\<\/style\>";
            const string bodyResultPattern = @"\<body.*?\>(.*)\<\/body\>";

            string htmlTextDB = Converter.HtmlText;

            //Get the Style Tag text;
            string styleTag = string.Empty;
            string bodyTag = string.Empty;
            Match match = Regex.Match(htmlTextDB, styleTagResultPattern, RegexOptions.Singleline);
            if (match.Length > 0)
            {
                styleTag = match.Groups[1].Value.Trim();
            }
            // A style wrapper is always emitted, even when the export had no style block.
            styleTag = "<style type=\"text/css\">" + styleTag + "</style>";

            //Get the Body tag text;
            match = Regex.Match(htmlTextDB, bodyResultPattern, RegexOptions.Singleline);
            if (match.Length > 0)
            {
                bodyTag = match.Groups[1].Value.Trim();
            }
            // The result is a fragment with a style block followed by the body content, without
            // html or body tags.
            string htmlText = styleTag + bodyTag;
            return htmlText;
        }
        private static void converter_BeforeExport(object sender, BeforeExportEventArgs e) {
            if (e.Options is HtmlDocumentExporterOptions) {
                (e.Options as HtmlDocumentExporterOptions).CssPropertiesExportType = CssPropertiesExportType.Inline;
            }
        }
        /// <summary>
        /// Converts RTF format to Plain Text
        /// </summary>
        /// <param name="rtf"></param>
        /// <returns></returns>
        public static string RTFToPlainText(string rtf)
        {
            Converter.RtfText = rtf;
            return Converter.Text;
        }

        /// <summary>
        /// Converts HTML formatted text into Plain Text
        /// </summary>
        /// <param name="htmlText"></param>
        /// <returns></returns>
        public static string HTMLToPlainText(string htmlText)
        {
            Converter.HtmlText = htmlText;
            return Converter.Text;
        }

        /// <summary>
        /// Converts Plain text to HTML format
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        public static string PlainTextToHTML(string plainText)
        {
            Converter.Text = plainText;
            return Converter.HtmlText;
        }

        /// <summary>
        /// Converts Plain Text to RTF format
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        public static string PlainTextToRTF(string plainText)
        {
            Converter.Text = plainText;
            return Converter.RtfText;
        }

        /// <summary>
        /// Initializer method
        /// </summary>
        public static void Init()
        {
            // Touching the property creates the server ahead of time, so the first real conversion
            // does not pay the setup cost.
            var x = Converter;
        }
    }
}
