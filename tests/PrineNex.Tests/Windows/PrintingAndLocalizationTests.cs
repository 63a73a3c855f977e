using System.Drawing;
using System.Drawing.Printing;
using DevExpress.XtraBars.Localization;
using DevExpress.XtraPrinting.Localization;
using DevExpress.XtraRichEdit.Localization;
using PrineNex.Common.Windows.Controls.Localization;
using PrineNex.Common.Windows.Controls.Printing;
using Xunit;

namespace PrineNex.Tests.Windows
{
    public class PrintingAndLocalizationTests
    {
        // Job 8: the print controller hands the given graphics to each page of a document.
        [Fact]
        public void PrintControllerDrawsPagesIntoTheGivenGraphics()
        {
            using (Bitmap target = new Bitmap(200, 200))
            using (Graphics graphics = Graphics.FromImage(target))
            using (Bitmap other = new Bitmap(10, 10))
            using (Graphics otherGraphics = Graphics.FromImage(other))
            using (PrintDocument document = new IQMindMapPrintDocument())
            {
                IQPrintController controller = new IQPrintController(graphics);
                PrintPageEventArgs page = new PrintPageEventArgs(otherGraphics, new Rectangle(10, 10, 180, 180), new Rectangle(0, 0, 200, 200), new PageSettings());

                Graphics pageGraphics = controller.OnStartPage(document, page);
                pageGraphics.FillRectangle(Brushes.Red, 10, 10, 20, 20);

                Assert.Same(graphics, pageGraphics);
                Assert.Equal(Color.Red.ToArgb(), target.GetPixel(15, 15).ToArgb());
            }
        }

        // Job 8: the localizers take a text from the resource manager and fall back to their default.
        [Fact]
        public void LocalizersUseResourcesAndFallBack()
        {
            TestResourceManager resources = new TestResourceManager()
                .Add("RibbonToolbarAbove", "Oberhalb")
                .Add("PreviewForm_Caption", "Vorschau")
                .Add("Menu_Copy", "Kopieren");
#pragma warning disable 618
            Assert.Equal("Oberhalb", new IQRibbonMenuLocalizer(resources).GetLocalizedString(BarString.RibbonToolbarAbove));
            Assert.Equal("Vorschau", new IQPreviewLocalizer(resources).GetLocalizedString(PreviewStringId.PreviewForm_Caption));
            Assert.Equal("Kopieren", new IQRichEditLocalizer(resources).GetLocalizedString(XtraRichEditStringId.Menu_Copy));
            Assert.Equal(new BarLocalizer().GetLocalizedString(BarString.RibbonToolbarBelow), new IQRibbonMenuLocalizer(resources).GetLocalizedString(BarString.RibbonToolbarBelow));
#pragma warning restore 618
        }
    }
}
