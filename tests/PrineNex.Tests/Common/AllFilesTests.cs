using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrineNex.Common.Utils;
using Xunit;

namespace PrineNex.Tests.Common
{
    public class AllFilesTests
    {
        // GetAllFiles asks for the network name of the folder first; a local folder keeps its path
        // and its files and those of its subfolders are listed, hidden ones left out.
        [Fact]
        public void LocalFolderListsItsFilesRecursively()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pnx-all-files-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            File.WriteAllText(Path.Combine(folder, "sub", "b.txt"), "b");
            File.WriteAllText(Path.Combine(folder, ".hidden"), "h");
            try
            {
                List<string> tooLong = new List<string>();
                List<FileInfo> files = FileUtils.GetAllFiles(folder, tooLong);

                Assert.Equal(new[] { Path.Combine(folder, "a.txt"), Path.Combine(folder, "sub", "b.txt") },
                    files.Select(f => f.FullName).OrderBy(n => n));
                Assert.Empty(tooLong);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
