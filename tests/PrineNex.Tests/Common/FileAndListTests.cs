using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using PrineNex.Common.Utils;
using Xunit;

namespace PrineNex.Tests.Common
{
    public class FileAndListTests
    {
        // Job 12: files are copied into a store without overwriting, and typed by extension.
        [Fact]
        public void CopiesIntoTheStoreGetNumberedNames()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pnx-store-" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(Path.GetTempPath(), "pnx-report-" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllText(source, "report");

            string first = FileUtils.CopyVersionateFileToFileStore(source, folder);
            string second = FileUtils.CopyVersionateFileToFileStore(source, folder);

            Assert.Equal(Path.GetFileName(source), Path.GetFileName(first));
            Assert.Equal(Path.GetFileNameWithoutExtension(source) + " (1).pdf", Path.GetFileName(second));
            Assert.Equal("application/pdf", FileUtils.GetMimeType(new FileInfo(second)));
            Assert.Equal(".unknownext", FileUtils.GetMimeType(".unknownext"));
            Directory.Delete(folder, true);
            File.Delete(source);
        }

        [Fact]
        public void FileNamesAndPathsAreCleaned()
        {
            Assert.Equal(@"c:\a_b\c_d.txt", FileUtils.CleanFileName(@" c:\a:b\\c?d.txt\ ", "_"));
            Assert.Equal(@"\\server\share\x_y", FileUtils.CleanFileName(@"\\server\share\x*y", "_"));
            Assert.Equal("docs/file.txt", FileUtils.AppendPath("docs", "/file.txt", true));
        }

        [Fact]
        public void ImageIsCroppedToASquare()
        {
            using (Bitmap wide = new Bitmap(40, 20))
            {
                Size size;
                byte[] data = ImageUtils.ResizeImage(BinaryUtils.SerializeImage(wide, System.Drawing.Imaging.ImageFormat.Png), 10, out size);

                Assert.Equal(new Size(10, 10), size);
                Assert.Equal(new Size(10, 10), BinaryUtils.DeserializeImage(data).Size);
            }
        }

        [Fact]
        public void ListItemsMoveWithinBounds()
        {
            IQList choices = new IQList { "low", "mid", "high" };
            Assert.Equal(0, choices.MoveUpItem("mid"));
            Assert.Equal(-1, choices.MoveUpItem("mid"));
            Assert.Equal(new[] { "mid", "low", "high" }, choices);
            Assert.Equal("mid; low; high", choices.GetListItemsText());

            List<int> numbers = new List<int> { 1, 2, 3 };
            Assert.True(ListUtils.MoveDown(numbers, 0));
            Assert.False(ListUtils.MoveUp(numbers, 3));
            Assert.Equal(new[] { 2, 1, 3 }, numbers);
        }

        [Fact]
        public void DatesAreCutToWeekAndMinute()
        {
            DateTime wednesday = new DateTime(2017, 3, 8, 13, 54, 37);

            Assert.Equal(new DateTime(2017, 3, 6), wednesday.StartOfWeek(DayOfWeek.Monday));
            Assert.Equal(new DateTime(2017, 3, 5), wednesday.StartOfWeek(DayOfWeek.Sunday));
            Assert.Equal(new DateTime(2017, 3, 8, 13, 54, 0), wednesday.Truncate());
            Assert.Equal(10, wednesday.GetWeekofYear());
            Assert.Equal("Report x2", "Report x1".ReplaceLast("1", "2"));
        }

        [Fact]
        public void CurrencyShowsAmountAndSymbol()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal("1,234.50 $", new IQCurrency(1234.5, "$").ToString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
