using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using ILOG.Views.Web.UI;
using Xunit;

namespace PrineNex.Tests.ILOGViews
{
    [Collection("Gantt WinForms")]
    public class WebTreeTableTests : IClassFixture<SiteHost>
    {
        readonly SiteHost host;

        public WebTreeTableTests(SiteHost host)
        {
            this.host = host;
        }

        // Job 1: the page draws the tree of parts (expanded) as an image, with a tooltip area over
        // each cell whose text does not fit (the notes of Bike and Frame); the image handler serves
        // the image; a click on Bike's expand button posts back: the node collapses, the event
        // reaches the page with the web table as sender, and the columns, set on the first request
        // only, come back from the view state.
        [Fact]
        public void TableIsAnImageWithTooltipAreasAndCollapsesOnClick()
        {
            HttpStatusCode status;
            string html = host.Page("Table.aspx", null, out status);
            Assert.Equal(HttpStatusCode.OK, status);
            Match image = Regex.Match(html, "<img [^>]*id=\"Table\"[^>]*src=\"([^\"]+)\"[^>]*usemap=\"#Table_map\"[^>]*onclick=\"[^\"]*__doPostBack");
            Assert.True(image.Success, html);
            Assert.Equal(new[] { "Touring bike in steel", "Steel frame with carbon fork" }, Titles(html));
            Rectangle bikeNote = Area(html, "Touring bike in steel");
            Assert.Equal(Rectangle.FromLTRB(210, bikeNote.Top, 270, bikeNote.Top + 17), bikeNote);

            byte[] png = host.Send(HttpUtility.HtmlDecode(image.Groups[1].Value).TrimStart('/'), null, out status);
            Assert.Equal(HttpStatusCode.OK, status);
            using (Bitmap bitmap = new Bitmap(new MemoryStream(png)))
                Assert.Equal(new Size(300, 150), bitmap.Size);

            // Bike's row is the row of its note; its expand button is at the left of the tree column.
            NameValueCollection form = HiddenFields(html);
            form["__EVENTTARGET"] = "Table";
            form["__EVENTARGUMENT"] = "8," + (bikeNote.Top + 8);
            html = host.Page("Table.aspx", form, out status);
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Contains("NodeStateChanged Bike True;", html);
            Assert.Contains("Click " + form["__EVENTARGUMENT"] + ";", html);
            Assert.Equal(new[] { "Touring bike in steel" }, Titles(html));
        }

        // Job 2: the licence provider refuses the key the licence context holds, so the control is
        // not made; served, the page holding it fails with the same licence exception.
        [Fact]
        public void LicenceCheckRefusesTheControl()
        {
            LicenseContext saved = LicenseManager.CurrentContext;
            LicenseManager.CurrentContext = new KeyContext("0000-1111-2222-3333");
            try
            {
                LicenseException refused = Assert.Throws<LicenseException>(() => new TreeTable());
                Assert.Equal(typeof(TreeTable), refused.LicensedType);
                Assert.Contains("is not valid", refused.Message);
            }
            finally
            {
                LicenseManager.CurrentContext = saved;
            }

            HttpStatusCode status;
            string html = host.Page("Default.aspx", null, out status);
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.Contains("LicenseException", html);
        }

        class KeyContext : LicenseContext
        {
            readonly string key;

            public KeyContext(string key)
            {
                this.key = key;
            }

            public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly)
            {
                return key;
            }
        }

        static string[] Titles(string html)
        {
            List<string> titles = new List<string>();
            foreach (Match area in Regex.Matches(html, "<area [^>]*title=\"([^\"]*)\""))
                titles.Add(HttpUtility.HtmlDecode(area.Groups[1].Value));
            return titles.ToArray();
        }

        static Rectangle Area(string html, string title)
        {
            Match area = Regex.Match(html, "<area [^>]*coords=\"(\\d+),(\\d+),(\\d+),(\\d+)\"[^>]*title=\"" + title + "\"");
            Assert.True(area.Success, title);
            int left = int.Parse(area.Groups[1].Value), top = int.Parse(area.Groups[2].Value);
            return Rectangle.FromLTRB(left, top, int.Parse(area.Groups[3].Value), int.Parse(area.Groups[4].Value));
        }

        static NameValueCollection HiddenFields(string html)
        {
            NameValueCollection fields = new NameValueCollection();
            foreach (Match input in Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields[input.Groups[1].Value] = HttpUtility.HtmlDecode(input.Groups[2].Value);
            return fields;
        }
    }
}
