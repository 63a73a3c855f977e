using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using PrineNex.Common.Web;
using Xunit;

namespace PrineNex.Tests.SharePoint
{
    /// <summary>
    /// Web.FileService against a local HTTP stand-in of the document service: a POST with a body
    /// stores the document under its path, an empty POST deletes it, a GET returns it (404 when
    /// missing).
    /// </summary>
    public class FileServiceTests
    {
        [Fact]
        public void UploadsDownloadsAndDeletesADocument()
        {
            string host = "http://127.0.0.1:" + LocalMachine.FreePort() + "/";
            ConcurrentDictionary<string, byte[]> documents = new ConcurrentDictionary<string, byte[]>();
            ConcurrentDictionary<string, string> contacts = new ConcurrentDictionary<string, string>();
            string source = Path.GetTempFileName();
            string target = Path.GetTempFileName();
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(host);
                listener.Start();
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        try
                        {
                            context = listener.GetContext();
                        }
                        catch (Exception)
                        {
                            return;
                        }
                        string path = context.Request.Url.AbsolutePath;
                        byte[] body = new byte[0];
                        if (context.Request.HttpMethod == "POST")
                        {
                            MemoryStream received = new MemoryStream();
                            context.Request.InputStream.CopyTo(received);
                            body = received.ToArray();
                            if (body.Length > 0)
                            {
                                documents[path] = body;
                                contacts[path] = context.Request.Headers["ContactId"];
                            }
                            else if (!documents.TryRemove(path, out body))
                            {
                                context.Response.StatusCode = 404;
                            }
                            body = new byte[0];
                        }
                        else if (!documents.TryGetValue(path, out body))
                        {
                            context.Response.StatusCode = 404;
                            body = new byte[0];
                        }
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });

                File.WriteAllText(source, "signed contract");
                Guid account = Guid.NewGuid();
                Guid contact = Guid.NewGuid();
                Guid[] ids = { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
                // Calls in a row: each hands its connection back, or the third waits (two per host)
                // until it times out.
                Task calls = Task.Run(() =>
                {
                    foreach (Guid id in ids)
                        FileService.Upload(host + "docs", account, id, "contract.txt", source, contact, "Ann");
                    foreach (Guid id in ids)
                        FileService.Download(host + "docs", account, id, "contract.txt", target);
                });
                Assert.True(calls.Wait(10000));
                Guid document = ids[2];
                Assert.Equal(contact.ToString(), contacts["/docs/" + account + "/" + document + "contract.txt"]);
                Assert.Equal("signed contract", File.ReadAllText(target));

                FileService.Delete(host + "docs", account, document, "contract.txt");
                Assert.Throws<WebException>(() => FileService.Download(host + "docs", account, document, "contract.txt"));
            }
            File.Delete(source);
            File.Delete(target);
        }
    }
}
