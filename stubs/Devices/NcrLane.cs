// Stand-in for an NCR self-checkout (SSCO) lane, not part of the product: it connects to the till's
// lane listener (022 ScoListener), sends the XML messages it is given, either with the 4-byte
// big-endian length prefix or raw, and prints what it receives.
// Run: StandIns.Devices.exe NcrLane HOST PORT [raw]; each line typed on standard input is one message.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace StandIns.Devices
{
    public class NcrLane : IDisposable
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly bool raw;

        public NcrLane(string host, int port, bool raw)
        {
            client = new TcpClient(host, port);
            stream = client.GetStream();
            this.raw = raw;
        }

        public void Send(string xml)
        {
            var body = Encoding.UTF8.GetBytes(xml);
            if (!raw)
                stream.Write(new[] { (byte)(body.Length >> 24), (byte)(body.Length >> 16), (byte)(body.Length >> 8), (byte)body.Length }, 0, 4);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }

        /// <summary>Reads one length-prefixed message from the listener; null when it closes.</summary>
        public string Receive()
        {
            var header = ReadExact(4);
            if (header == null) return null;
            var body = ReadExact((header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3]);
            return body == null ? null : Encoding.UTF8.GetString(body);
        }

        private byte[] ReadExact(int count)
        {
            var buffer = new byte[count];
            for (int got = 0, n; got < count; got += n)
                if ((n = stream.Read(buffer, got, count - got)) == 0) return null;
            return buffer;
        }

        public void Dispose()
        {
            client.Close();
        }

        public static int Run(string[] args)
        {
            using (var lane = new NcrLane(args[0], int.Parse(args[1]), args.Length > 2 && args[2] == "raw"))
            {
                new System.Threading.Thread(() => { string m; while ((m = lane.Receive()) != null) Console.WriteLine("<< " + m); }) { IsBackground = true }.Start();
                string line;
                while ((line = Console.ReadLine()) != null)
                    if (line.Length > 0) lane.Send(line);
            }
            return 0;
        }
    }
}
