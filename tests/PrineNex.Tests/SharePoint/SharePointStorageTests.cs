using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using PrineNex.Common.SharePoint;
using PrineNex.Common.Utils;
using SharePointServices.Server;
using Xunit;

namespace PrineNex.Tests.SharePoint
{
    /// <summary>
    /// SharePoint storage (SharePointExplorer and the SharePoint copy of FileUtils) against the
    /// in-memory SharePoint stand-in, served over HTTP on 127.0.0.1 for the FrontPage RPC calls.
    /// </summary>
    public class SharePointStorageTests : IDisposable
    {
        readonly SharePointServer _server;
        readonly string _site;
        readonly string _file;

        public SharePointStorageTests()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string host = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new SharePointServer(host);
            _server.CreateSite(host + "/sites/proj", "Project", "", 1033, "STS#1", "ACME\\owner", "Owner", "owner@acme.test");
            _server.Listen();
            _site = host + "/sites/proj/";
            _file = Path.Combine(Path.GetTempPath(), "Minutes " + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(_file, "minutes of the kick-off");
        }

        public void Dispose()
        {
            _server.Dispose();
            File.Delete(_file);
        }

        [Fact]
        public void StoresListsDownloadsAndDeletesADocument()
        {
            Assert.True(SharePointExplorer.CheckSharePointSiteUri(_site));
            string library = SharePointExplorer.CreateDocumentLibrary(_site, "Minutes");
            Assert.Equal(_site + "Minutes/", library);

            CopyToStoreResult result = CopyToStoreResult.UploadFailed;
            string stored = FileUtils.CopyVersionateFileToSPSStore(_file, _site, "Minutes", "P100", "2024/Q1", ref result);
            Assert.Equal(CopyToStoreResult.Ok, result);
            Assert.Equal(library + "P100/2024/Q1/" + Path.GetFileName(_file), stored);

            SharePointExplorer explorer = new SharePointExplorer();
            Assert.Equal(new[] { "P100", "P100/2024", "P100/2024/Q1" }, explorer.LoadSubfolders(new Uri(_site), "Minutes", "", true));
            XmlNode row = explorer.LoadDocumentFolder(new Uri(_site), "Minutes", "P100/2024/Q1")
                .Single(r => r.Attributes["ows_FSObjType"].Value.EndsWith("#0"));
            using (WebClient client = new WebClient())
            {
                Assert.Equal("minutes of the kick-off", client.DownloadString(row.Attributes["ows_EncodedAbsUrl"].Value));
            }

            Assert.True(explorer.DeleteDocument(new Uri(_site), new Uri(library), "P100/2024/Q1", Path.GetFileName(_file)));
            Assert.DoesNotContain(explorer.LoadDocumentFolder(new Uri(_site), "Minutes", "P100"),
                r => r.Attributes["ows_FSObjType"].Value.EndsWith("#0"));
        }

        [Fact]
        public void StoringTheSameFileAgainNumbersTheName()
        {
            string library = SharePointExplorer.CreateDocumentLibrary(_site, "Minutes");
            string name = Path.GetFileNameWithoutExtension(_file);
            CopyToStoreResult result = CopyToStoreResult.UploadFailed;

            FileUtils.CopyVersionateFileToSPSStore(_file, _site, "Minutes", "P100", "2024", ref result);
            FileUtils.CopyVersionateFileToSPSStore(_file, _site, "Minutes", "P100", "2024", ref result);
            string third = FileUtils.CopyVersionateFileToSPSStore(_file, _site, "Minutes", "P100", "2024", ref result);

            Assert.Equal(CopyToStoreResult.Ok, result);
            Assert.Equal(library + "P100/2024/" + name + " (2).txt", third);
        }

        [Fact]
        public void MovingOnAServerThatDoesNotAnswerTellsWhy()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string library = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/sites/proj/Minutes/";
            probe.Stop();

            Exception error = Assert.ThrowsAny<Exception>(() => SharePointExplorer.MoveDocumentOrFolder(library + "a.txt", library + "b.txt"));

            Assert.IsType<WebException>(error.InnerException);
        }

        [Fact]
        public void RefusesAStoreWithoutTheLibrary()
        {
            CopyToStoreResult result = CopyToStoreResult.Ok;
            Assert.Equal("", FileUtils.CopyVersionateFileToSPSStore(_file, _site, "Missing", "P100", "", ref result));
            Assert.Equal(CopyToStoreResult.SiteOrDoclibInvalid, result);
        }
    }
}
