// Stand-in for the gift ("gratis") notice listener, not part of the product: takes the TCP connections
// that 027's Discounts.GratisService makes to Sector.GratisHost port 5156 and records each 16-byte frame
// it is sent (byte 0 = 3, byte 1 = 1, bytes 2-5 the till number big-endian, byte 15 = 5).
// Run: StandIns.Services.exe GratisNotice [PORT]   (default 5156; prints each till number it is told of)
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandIns.Services
{
    public class GratisNotice : IDisposable
    {
        private readonly TcpListener listener;
        public BlockingCollection<byte[]> Frames { get; } = new BlockingCollection<byte[]>();
        public int Port { get; }

        public GratisNotice(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>The till number a frame carries (bytes 2 to 5, big-endian).</summary>
        public static int PosNumber(byte[] frame) => frame[2] << 24 | frame[3] << 16 | frame[4] << 8 | frame[5];

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); } catch (Exception) { return; }
                using (client)
                {
                    var frame = new byte[16];
                    int read = 0, n;
                    var stream = client.GetStream();
                    while (read < frame.Length && (n = stream.Read(frame, read, frame.Length - read)) > 0)
                        read += n;
                    if (read == frame.Length)
                        Frames.Add(frame);
                }
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }

        public static int Run(string[] args)
        {
            using (var service = new GratisNotice(args.Length > 0 ? int.Parse(args[0]) : 5156))
            {
                Console.WriteLine("gratis notice listener on port " + service.Port + "; Ctrl-C stops it");
                foreach (var frame in service.Frames.GetConsumingEnumerable())
                    Console.WriteLine("gratis notice from till " + PosNumber(frame) + ": " + BitConverter.ToString(frame));
            }
            return 0;
        }
    }
}
