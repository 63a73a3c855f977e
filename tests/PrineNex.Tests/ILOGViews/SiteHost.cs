using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace PrineNex.Tests.ILOGViews
{
    /// <summary>
    /// 009's site served by the shared ASP.NET host stand-in (stubs/AspNetHost/serve.sh), in a copy
    /// that also holds the test page Table.aspx, whose class (TablePage) comes from this test assembly.
    /// </summary>
    public sealed class SiteHost : IDisposable
    {
        const string TablePageMarkup =
            "<%@ Page Language=\"C#\" Inherits=\"PrineNex.Tests.ILOGViews.TablePage\" %>\n" +
            "<html><body><form id=\"form1\" runat=\"server\"></form></body></html>\n";

        readonly string site;
        readonly string testBin;
        readonly Process server;
        public readonly string Root;

        public SiteHost()
        {
            string part = LocalMachine.FindPart("009_ILOGViews");
            string temp = Path.Combine(Path.GetTempPath(), "ilogviews-" + Guid.NewGuid().ToString("N"));
            site = Path.Combine(temp, "site");
            testBin = Path.Combine(temp, "testbin");
            Directory.CreateDirectory(site);
            Directory.CreateDirectory(testBin);
            foreach (string file in Directory.GetFiles(Path.Combine(part, "site")))
                File.Copy(file, Path.Combine(site, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(site, "Table.aspx"), TablePageMarkup);
            File.Copy(typeof(SiteHost).Assembly.Location, Path.Combine(testBin, Path.GetFileName(typeof(SiteHost).Assembly.Location)));

            int port = LocalMachine.FreePort();
            Root = "http://127.0.0.1:" + port + "/";
            ProcessStartInfo start = new ProcessStartInfo("/bin/sh",
                "\"" + Path.Combine(part, "..", "stubs", "AspNetHost", "serve.sh") + "\" \"" + site + "\" \"" +
                Path.Combine(part, "bin", "Debug") + "\" \"" + testBin + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["PORT"] = port.ToString();
            server = Process.Start(start);
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
        }

        /// <summary>
        /// Sends a request, waiting for the server to come up; returns the status and the body.
        /// </summary>
        public byte[] Send(string path, NameValueCollection form, out HttpStatusCode status)
        {
            DateTime until = DateTime.UtcNow.AddSeconds(120);
            while (true)
            {
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        status = HttpStatusCode.OK;
                        return form == null ? client.DownloadData(Root + path) : client.UploadValues(Root + path, "POST", form);
                    }
                }
                catch (WebException e) when (e.Response is HttpWebResponse)
                {
                    HttpWebResponse response = (HttpWebResponse)e.Response;
                    status = response.StatusCode;
                    using (MemoryStream body = new MemoryStream())
                    {
                        response.GetResponseStream().CopyTo(body);
                        return body.ToArray();
                    }
                }
                catch (WebException) when (DateTime.UtcNow < until && !server.HasExited)
                {
                    Thread.Sleep(500);
                }
            }
        }

        public string Page(string path, NameValueCollection form, out HttpStatusCode status)
        {
            return Encoding.UTF8.GetString(Send(path, form, out status));
        }

        public void Dispose()
        {
            if (!server.HasExited)
                server.Kill();
            server.Dispose();
            try
            {
                Directory.Delete(Path.GetDirectoryName(site), true);
            }
            catch (IOException)
            {
            }
        }
    }
}
