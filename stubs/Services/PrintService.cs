// Stand-in for the print service (the Windows service the till hands documents to print, TCP port
// 5165 by default), not part of the product. Reads the till's frames (start 0x02 ... end 0x07,
// big-endian values): 3/0 a document by its values (count, longs, user), 4 a receipt header by its
// key (long, user); records each job and confirms it with the 20-byte task reply (0x02 0x03 0x01 ...
// 0x07). A frame it cannot read gets byte 2 = 0.
// Run: StandIns.Services.exe PrintService PORT
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandIns.Services
{
    public class PrintService : IDisposable
    {
        public class Job
        {
            public string Kind;
            public long[] Values;
            public int User;
            public override string ToString() => Kind + " [" + string.Join(",", Values) + "] user " + User;
        }

        readonly TcpListener listener;
        public int Port { get; }
        public ConcurrentQueue<Job> Jobs { get; } = new ConcurrentQueue<Job>();

        public PrintService(int port)
        {
            Port = port;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); } catch { return; }
                using (client)
                {
                    try
                    {
                        var stream = client.GetStream();
                        var reader = new BinaryReader(stream);
                        Job job = Read(reader);
                        if (job != null)
                            Jobs.Enqueue(job);
                        var reply = new byte[20];
                        reply[0] = 2; reply[1] = 3; reply[2] = (byte)(job != null ? 1 : 0); reply[19] = 7;
                        stream.Write(reply, 0, reply.Length);
                    }
                    catch (IOException) { }
                }
            }
        }

        static long Long(BinaryReader reader, int size)
        {
            long value = 0;
            foreach (byte b in reader.ReadBytes(size))
                value = (value << 8) | b;
            return value;
        }

        static Job Read(BinaryReader reader)
        {
            if (reader.ReadByte() != 2)
                return null;
            var job = new Job();
            switch (reader.ReadByte())
            {
                case 3:
                    if (reader.ReadByte() != 0)
                        return null;
                    var values = new List<long>();
                    for (int n = reader.ReadByte(); n > 0; n--)
                        values.Add(Long(reader, 8));
                    job.Kind = "Printer";
                    job.Values = values.ToArray();
                    break;
                case 4:
                    job.Kind = "V3Header";
                    job.Values = new[] { Long(reader, 8) };
                    break;
                default:
                    return null;
            }
            job.User = (int)Long(reader, 4);
            return reader.ReadByte() == 7 ? job : null;
        }

        public void Dispose()
        {
            listener.Stop();
        }

        public static int Run(string[] args)
        {
            using (var service = new PrintService(int.Parse(args[0])))
            {
                Console.WriteLine("PrintService on 127.0.0.1:" + args[0] + "; jobs are listed as they come.");
                while (true)
                {
                    Job job;
                    while (service.Jobs.TryDequeue(out job))
                        Console.WriteLine(job);
                    Thread.Sleep(200);
                }
            }
        }
    }
}
