/*
 * Runs a tiny HTTP responder on a free loopback port and makes it HttpClient's default proxy, so
 * icon downloads in the tests are answered here instead of going out to the network. It starts
 * when the test assembly loads. A background loop takes one connection at a time, reads the
 * request line, skips the headers, and answers with a small body that echoes the request line. The
 * status is 200 only for a path containing ".jpg" while Offline is false; otherwise it is 404.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace PravCalendar.Tests
{
    /// <summary>
    /// Serves the icon images on this machine: the run's proxy setting points at it, so the
    /// address IconDayPage names is answered here. While Offline it answers 404.
    /// </summary>
    public static class IconServer
    {
        /// <summary>
        /// Static and shared by every test. A test sets it just before the tap that triggers a
        /// download.
        /// </summary>
        public static bool Offline;

        [ModuleInitializer]
        internal static void Start()
        {
            // Port 0 lets the OS choose a free port; the next line reads the chosen port back from
            // LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // HttpClient instances that use the default proxy send their requests here. This
            // includes requests to remote hosts.
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            Task.Run(async () =>
            {
                while (true)
                {
                    using (TcpClient client = await listener.AcceptTcpClientAsync())
                    using (NetworkStream stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream);
                        string request = reader.ReadLine() ?? "";
                        // Reads and discards header lines up to the blank line that ends them, or
                        // up to the end of the stream.
                        while (!string.IsNullOrEmpty(reader.ReadLine()))
                        {
                        }

                        byte[] body = Encoding.ASCII.GetBytes("JFIF " + request);
                        // Example: a request line for ".../a.png" gets 404 even when online. Any
                        // request gets 404 while Offline is true.
                        string status = Offline || !request.Contains(".jpg") ? "404 Not Found" : "200 OK";
                        // Content-Length is the byte count of the ASCII body. "Connection: close"
                        // fits the using blocks, which drop the client after one reply.
                        byte[] head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
                        await stream.WriteAsync(head);
                        await stream.WriteAsync(body);
                    }
                }
            });
        }
    }
}
