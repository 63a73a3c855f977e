// Host stand-in for xsp4, Mono's ASP.NET server. The xsp4 4.2 that Debian ships does not start on
// Mono 6.8: it was built against Mono.Security TLS types that Mono 6.8 removed (mono/mono#18500).
// This serves one ASP.NET application over plain HTTP the way xsp4 does: System.Web's ApplicationHost
// runs the application in its own domain, and each request goes through HttpRuntime as a worker request.
// Usage: mono Server.exe --root DIR --port N   (runs until killed); serve.sh here builds and starts it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

public static class Server
{
    public static int Main(string[] args)
    {
        string root = ".";
        int port = 8080;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--root")
                root = args[i + 1];
            else if (args[i] == "--port")
                port = int.Parse(args[i + 1]);
        }
        root = Path.GetFullPath(root);

        AppHost host = (AppHost)ApplicationHost.CreateApplicationHost(typeof(AppHost), "/", root);
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://*:" + port + "/");
        listener.Start();
        Console.WriteLine("Root directory: {0}", root);
        Console.WriteLine("Listening on port: {0}", port);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(state => Serve(host, context));
        }
    }

    static void Serve(AppHost host, HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        try
        {
            MemoryStream body = new MemoryStream();
            request.InputStream.CopyTo(body);
            List<string[]> headers = new List<string[]>();
            foreach (string name in request.Headers.AllKeys)
                headers.Add(new[] { name, request.Headers[name] });
            // A folder is served by its Default.aspx, as xsp4 does.
            string path = request.Url.AbsolutePath;
            if (path.EndsWith("/"))
                path += "Default.aspx";
            Reply reply = host.Process(request.HttpMethod, path, request.Url.Query.TrimStart('?'),
                request.ProtocolVersion.ToString(), headers.ToArray(), body.ToArray(), request.RemoteEndPoint.Address.ToString());
            response.StatusCode = reply.Status;
            foreach (string[] header in reply.Headers)
            {
                if (string.Equals(header[0], "Content-Length", StringComparison.OrdinalIgnoreCase))
                    continue;
                if (string.Equals(header[0], "Content-Type", StringComparison.OrdinalIgnoreCase))
                    response.ContentType = header[1];
                else
                    response.AddHeader(header[0], header[1]);
            }
            response.ContentLength64 = reply.Body.Length;
            response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            response.StatusCode = 500;
        }
        finally
        {
            response.Close();
        }
    }
}

/// <summary>
/// A response as the application gave it, passed back to the listening domain.
/// </summary>
[Serializable]
public class Reply
{
    public int Status = 200;
    public List<string[]> Headers = new List<string[]>();
    public byte[] Body;
}

/// <summary>
/// Runs in the application's domain and hands each request to HttpRuntime.
/// </summary>
public class AppHost : MarshalByRefObject
{
    public Reply Process(string verb, string path, string query, string protocol, string[][] headers, byte[] body, string remoteAddress)
    {
        Request request = new Request(verb, path, query, protocol, headers, body, remoteAddress);
        HttpRuntime.ProcessRequest(request);
        request.Done.WaitOne();
        request.Reply.Body = request.Output.ToArray();
        return request.Reply;
    }

    public override object InitializeLifetimeService()
    {
        return null;
    }
}

class Request : SimpleWorkerRequest
{
    readonly string verb;
    readonly string protocol;
    readonly string[][] headers;
    readonly byte[] body;
    readonly string remoteAddress;
    public readonly Reply Reply = new Reply();
    public readonly MemoryStream Output = new MemoryStream();
    public readonly ManualResetEvent Done = new ManualResetEvent(false);

    public Request(string verb, string path, string query, string protocol, string[][] headers, byte[] body, string remoteAddress)
        : base(path.TrimStart('/'), query, TextWriter.Null)
    {
        this.verb = verb;
        this.protocol = protocol;
        this.headers = headers;
        this.body = body;
        this.remoteAddress = remoteAddress;
    }

    public override string GetHttpVerbName() { return verb; }
    public override string GetHttpVersion() { return "HTTP/" + protocol; }
    public override string GetRemoteAddress() { return remoteAddress; }
    public override byte[] GetPreloadedEntityBody() { return body; }
    public override bool IsEntireEntityBodyIsPreloaded() { return true; }

    public override string GetKnownRequestHeader(int index)
    {
        return GetUnknownRequestHeader(GetKnownRequestHeaderName(index));
    }

    public override string GetUnknownRequestHeader(string name)
    {
        foreach (string[] header in headers)
        {
            if (string.Equals(header[0], name, StringComparison.OrdinalIgnoreCase))
                return header[1];
        }
        return null;
    }

    public override string[][] GetUnknownRequestHeaders()
    {
        List<string[]> unknown = new List<string[]>();
        foreach (string[] header in headers)
        {
            if (GetKnownRequestHeaderIndex(header[0]) < 0)
                unknown.Add(header);
        }
        return unknown.ToArray();
    }

    public override void SendStatus(int statusCode, string statusDescription) { Reply.Status = statusCode; }

    public override void SendKnownResponseHeader(int index, string value)
    {
        Reply.Headers.Add(new[] { GetKnownResponseHeaderName(index), value });
    }

    public override void SendUnknownResponseHeader(string name, string value)
    {
        Reply.Headers.Add(new[] { name, value });
    }

    public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }

    public override void SendResponseFromFile(string filename, long offset, long length)
    {
        using (FileStream file = File.OpenRead(filename))
        {
            file.Position = offset;
            byte[] data = new byte[length];
            int read = file.Read(data, 0, data.Length);
            Output.Write(data, 0, read);
        }
    }

    public override void EndOfRequest() { Done.Set(); }
}
