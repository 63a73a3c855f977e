using DevExpress.XtraBars.Localization;
using DevExpress.XtraPrinting.Localization;
using DevExpress.XtraRichEdit.Localization;
using PrineNex.Common.Windows.Controls.Localization;
using Xunit;

namespace PrineNex.Tests.Windows
{
    public class PrintingAndLocalizationTests
    {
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
