using PrineNex.Common.Windows.Controls.Utils;
using Xunit;

namespace PrineNex.Tests.Windows
{
    public class TextTests
    {
        // Job 5: text converts between plain text, RTF and HTML and back.
        [Fact]
        public void TextConverterRoundTripsPlainRtfAndHtml()
        {
            string rtf = TextConverter.PlainTextToRTF("Line {one}\nÄrger & more");

            Assert.StartsWith("{\\rtf1", rtf);
            Assert.Equal("Line {one}\nÄrger & more", TextConverter.RTFToPlainText(rtf));

            string html = TextConverter.RTFToHTML(rtf);
            Assert.StartsWith("<style type=\"text/css\">", html);
            Assert.Contains("Ärger &amp; more", html);
            Assert.DoesNotContain("<body", html);

            Assert.Equal("Line {one}\nÄrger & more", TextConverter.HTMLToPlainText("<p>Line {one}</p><p>&Auml;rger &amp; more</p>"));
            Assert.Contains("font-family:Arial", TextConverter.PlainTextToHTML("x"));
            Assert.Equal("Bold text", TextConverter.RTFToPlainText(TextConverter.HTMLToRTF("<b>Bold</b> text")));
        }
    }
}
