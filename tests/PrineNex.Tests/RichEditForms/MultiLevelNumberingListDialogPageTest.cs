using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace PrineNex.Tests.RichEditForms
{
    public class MultiLevelNumberingListDialogPageTest
    {
        /// <summary>
        /// Starts the part's host (serve.sh) and reads the page that holds the dialog.
        /// </summary>
        [Fact]
        public void DialogPageRendersLabelsLevelsChoicesAndNumberStyles()
        {
            string part = LocalMachine.FindPart("001_DevExpressWebASPxRichEditForms");
            int port = LocalMachine.FreePort();
            ProcessStartInfo start = new ProcessStartInfo("/bin/sh", "serve.sh")
            {
                WorkingDirectory = part,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["PORT"] = port.ToString();
            using (Process server = Process.Start(start))
            {
                server.OutputDataReceived += (s, e) => { };
                server.ErrorDataReceived += (s, e) => { };
                server.BeginOutputReadLine();
                server.BeginErrorReadLine();
                try
                {
                    string html = Get("http://127.0.0.1:" + port + "/Default.aspx", server);

                    Assert.Contains(">Level</span>", html);
                    Assert.Contains(">Number style:</span>", html);
                    Assert.Contains(">Follow number with</span>", html);
                    Assert.Contains("value=\"OK\"", html);
                    Assert.Contains("value=\"Cancel\"", html);
                    Assert.Equal(new[] { "0:1", "1:2", "2:3", "3:4", "4:5", "5:6", "6:7", "7:8", "8:9" }, Options(html, "lbLevel"));
                    Assert.Equal(new[] { "0:Tab character", "1:Space", "2:Nothing" }, Options(html, "cbxFollowNumberWith"));
                    Assert.Equal(new[] { "0:Left", "1:Center", "2:Right" }, Options(html, "cbxNumberPosition"));
                    Assert.Equal(new[] { "0:1,2,3...", "1:I,II,III...", "2:i,ii,iii...", "3:A,B,C...", "4:a,b,c...",
                        "5:1st,2nd,3rd...", "6:One,Two,Three...", "7:First,Second,Third...", "8:01,02,03..." }, Options(html, "cbxNumberStyle"));
                }
                finally
                {
                    if (!server.HasExited)
                        server.Kill();
                }
            }
        }

        static string[] Options(string html, string id)
        {
            Match select = Regex.Match(html, "<select[^>]*id=\"Dialog_" + id + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
            Assert.True(select.Success, id);
            MatchCollection options = Regex.Matches(select.Groups[1].Value, "<option value=\"([^\"]*)\">([^<]*)</option>");
            string[] result = new string[options.Count];
            for (int i = 0; i < options.Count; i++)
                result[i] = options[i].Groups[1].Value + ":" + options[i].Groups[2].Value;
            return result;
        }

        static string Get(string url, Process server)
        {
            DateTime until = DateTime.UtcNow.AddSeconds(120);
            while (true)
            {
                try
                {
                    using (WebClient client = new WebClient())
                        return client.DownloadString(url);
                }
                catch (WebException) when (DateTime.UtcNow < until && !server.HasExited)
                {
                    Thread.Sleep(500);
                }
            }
        }
    }
}
