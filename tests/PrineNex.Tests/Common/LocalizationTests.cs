using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using PrineNex.Common.Resources;
using Xunit;

namespace PrineNex.Tests.Common
{
    public class LocalizationTests
    {
        // Job 9: texts written by XmlResourceWriter are read back by XmlResourceManager.
        [Fact]
        public void WrittenTextsAreReadBackWithLanguageFallback()
        {
            string path = Path.Combine(Path.GetTempPath(), "pnx-strings-" + Guid.NewGuid().ToString("N") + ".xml");
            XmlResourceWriter writer = new XmlResourceWriter(new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite));
            writer.AddResource("Task.Name", "Name");
            writer.AddResource("Task.Name", "Task name");
            writer.AddResource("Ignored", new byte[] { 1 });
            writer.Close();
            writer = new XmlResourceWriter(new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite));
            writer.AddResource("Task.Effort", "Effort");
            writer.Close();

            XmlResourceManager manager = new XmlResourceManager(path);

            Assert.Equal("Task name", manager.GetString("Task.Name", new CultureInfo("de-DE")));
            Assert.Equal("Effort", manager.GetString("Task.Effort", new CultureInfo("en-US")));
            Assert.Null(manager.GetString("Ignored", new CultureInfo("en-US")));
            File.Delete(path);
        }

        [Fact]
        public void WritingAnExistingKeyReplacesItsText()
        {
            string path = Path.Combine(Path.GetTempPath(), "pnx-strings-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path,
                "<translations><entry key=\"a\"><value language=\"de\">Ah</value><value language=\"en\">A</value></entry></translations>");

            XmlResourceWriter writer = new XmlResourceWriter(new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite));
            writer.AddResource("a", "Aa");
            writer.Close();
            XmlResourceManager manager = new XmlResourceManager(path);

            Assert.Equal(1, File.ReadAllText(path).Split(new[] { "key=\"a\"" }, StringSplitOptions.None).Length - 1);
            Assert.Equal("Aa", manager.GetString("a", new CultureInfo("en-US")));
            Assert.Equal("Ah", manager.GetString("a", new CultureInfo("de-DE")));
            File.Delete(path);
        }

        [Fact]
        public void SortedRewriteKeepsEveryLanguage()
        {
            string path = Path.Combine(Path.GetTempPath(), "pnx-strings-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path,
                "<translations><entry key=\"b\"><value language=\"en\">Bee</value></entry>" +
                "<entry key=\"a\"><value language=\"de\">Ah</value><value language=\"fr\">Ha</value></entry></translations>");

            new XmlResourceManager(path).WriteResourceSorted();
            XmlResourceManager reread = new XmlResourceManager(path);

            Assert.True(File.ReadAllText(path).IndexOf("key=\"a\"") < File.ReadAllText(path).IndexOf("key=\"b\""));
            Assert.Equal("Ha", reread.GetString("a", new CultureInfo("fr-FR")));
            Assert.Equal("Bee", reread.GetString("b", new CultureInfo("en-US")));
            File.Delete(path);
        }

        [Fact]
        public void EmbeddedImagesAreFoundByName()
        {
            IQEmbeddedResourceManager images = IQResourceManager.ImagesResources;

            Image image = images.GetImage("INFORMATION");

            Assert.Equal(new Size(16, 16), image.Size);
            Assert.Same(images.GetObject("INFORMATION"), images.GetObject("INFORMATION"));
            Assert.NotNull(images.GetScaledImage("ADD"));
            Assert.False(images.Contains("NO_SUCH_IMAGE"));
        }
    }
}
