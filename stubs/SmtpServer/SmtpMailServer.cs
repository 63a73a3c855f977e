// Stand-in for a mail server (SMTP), which does not run here: accepts mail on 127.0.0.1 and keeps
// every message it receives as an .eml file in a folder, so a run can read what was sent.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpServer
{
    /// <summary>
    /// A plain SMTP receiver (HELO/EHLO, MAIL, RCPT, DATA, RSET, NOOP, QUIT, no authentication).
    /// Each accepted message is written to the folder as "&lt;time&gt;-&lt;n&gt;.eml": the envelope as
    /// X-Envelope-From / X-Envelope-To lines, then the message as the client sent it.
    /// </summary>
    public sealed class SmtpMailServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly string _folder;
        private int _count;

        public SmtpMailServer(int port, string folder)
        {
            _folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(_folder);
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>
        /// The port listened on (the one asked for, or the one the system chose for port 0).
        /// </summary>
        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public string Folder
        {
            get { return _folder; }
        }

        public void Start()
        {
            _listener.Start();
            var thread = new Thread(AcceptLoop) { IsBackground = true, Name = "SMTP stand-in" };
            thread.Start();
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, new UTF8Encoding(false));
                var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                var envelope = new StringBuilder();
                writer.WriteLine("220 localhost SMTP stand-in");

                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string command = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                        switch (command)
                        {
                            case "HELO":
                                writer.WriteLine("250 localhost");
                                break;
                            case "EHLO":
                                writer.WriteLine("250-localhost");
                                writer.WriteLine("250 8BITMIME");
                                break;
                            case "MAIL":
                                envelope.Clear();
                                envelope.Append("X-Envelope-From: ").Append(Address(line)).Append("\r\n");
                                writer.WriteLine("250 OK");
                                break;
                            case "RCPT":
                                envelope.Append("X-Envelope-To: ").Append(Address(line)).Append("\r\n");
                                writer.WriteLine("250 OK");
                                break;
                            case "DATA":
                                writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                                Save(envelope.ToString(), ReadData(reader));
                                envelope.Clear();
                                writer.WriteLine("250 OK");
                                break;
                            case "RSET":
                                envelope.Clear();
                                writer.WriteLine("250 OK");
                                break;
                            case "NOOP":
                                writer.WriteLine("250 OK");
                                break;
                            case "QUIT":
                                writer.WriteLine("221 Bye");
                                return;
                            default:
                                writer.WriteLine("502 Command not implemented");
                                break;
                        }
                    }
                }
                catch (IOException)
                {
                    // the client went away
                }
            }
        }

        /// <summary>
        /// The message lines up to the lone ".", with the leading dot of stuffed lines removed.
        /// </summary>
        private static string ReadData(StreamReader reader)
        {
            var data = new StringBuilder();
            string line;
            while ((line = reader.ReadLine()) != null && line != ".")
            {
                data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
            }

            return data.ToString();
        }

        private static string Address(string line)
        {
            int colon = line.IndexOf(':');
            return colon < 0 ? string.Empty : line.Substring(colon + 1).Trim().Trim('<', '>');
        }

        private void Save(string envelope, string message)
        {
            int number = Interlocked.Increment(ref _count);
            string name = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "-" + number + ".eml";
            string temporary = Path.Combine(_folder, name + ".tmp");
            File.WriteAllText(temporary, envelope + message, new UTF8Encoding(false));
            File.Move(temporary, Path.Combine(_folder, name));
        }
    }
}
