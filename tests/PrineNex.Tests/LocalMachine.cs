using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace PrineNex.Tests
{
    /// <summary>
    /// Where the tests find the parts of the checkout and a port to serve on.
    /// </summary>
    internal static class LocalMachine
    {
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The folder of a part (e.g. "009_ILOGViews"), looked for above the test assembly.
        /// </summary>
        public static string FindPart(string name)
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, name)))
                    return Path.Combine(dir.FullName, name);
            }
            throw new DirectoryNotFoundException(name);
        }
    }
}
