// Stand-in for a mail server (SMTP): the program that runs the SmtpMailServer stand-in until it is
// ended.
using System;
using System.Threading;

namespace SmtpServer
{
    internal static class Program
    {
        /// <summary>
        /// SmtpServer.exe [port [folder]]: listens on 127.0.0.1 (port 2525, folder "mail" unless
        /// given) and keeps the received messages there as .eml files.
        /// </summary>
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 2525;
            string folder = args.Length > 1 ? args[1] : "mail";

            using (var server = new SmtpMailServer(port, folder))
            {
                server.Start();
                Console.WriteLine("SMTP stand-in on 127.0.0.1:" + server.Port + ", keeping mail in " + server.Folder);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
