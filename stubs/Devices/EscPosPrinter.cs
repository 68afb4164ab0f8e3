// Stand-in, not part of the product: a serial ESC/POS thermal receipt printer (the one 025 ESIR_API
// prints the fiscal slip on), on a socat pty. It keeps every byte it is sent (Received) and shows the
// text as code page 1251. It answers the requests a driver reads back: DLE EOT n (real-time status)
// with 0x12, "online, no error", and GS I n (printer id) with its model id; everything else, QR
// commands (GS ( k) and cuts (GS V) included, is only recorded.
// Usage: StandIns.Devices.exe EscPosPrinter LINK   (e.g. COM5; Enter ends it)
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace StandIns.Devices
{
    public class EscPosPrinter : IDisposable
    {
        public const byte Status = 0x12, ModelId = 0x20;

        readonly string link;
        readonly List<byte> received = new List<byte>();
        SocatPty pty;

        public EscPosPrinter(string link)
        {
            this.link = link;
        }

        public static int Run(string[] args)
        {
            using (var printer = new EscPosPrinter(args.Length > 0 ? args[0] : "COM5"))
            {
                printer.Start();
                Console.WriteLine("ESC/POS printer on " + printer.link + "; Enter ends it.");
                Console.ReadLine();
            }
            return 0;
        }

        /// <summary>Every byte sent to the printer so far, requests included.</summary>
        public byte[] Received
        {
            get { lock (received) return received.ToArray(); }
        }

        /// <summary>What was sent, read as code page 1251 (the slip's Cyrillic code page).</summary>
        public string Text
        {
            get { return Encoding.GetEncoding(1251).GetString(Received); }
        }

        public void Start()
        {
            pty = new SocatPty(link);
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            pty?.Dispose();
            pty = null;
        }

        void Listen()
        {
            var input = pty.Input;
            var buffer = new byte[4096];
            int n;
            while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                lock (received)
                {
                    for (int i = 0; i < n; i++)
                    {
                        received.Add(buffer[i]);
                        int c = received.Count;
                        if (c >= 3 && received[c - 3] == 0x10 && received[c - 2] == 0x04)
                            Answer(Status);
                        else if (c >= 3 && received[c - 3] == 0x1D && received[c - 2] == (byte)'I')
                            Answer(ModelId);
                    }
                }
                Console.WriteLine("printed " + n + " bytes");
            }
        }

        void Answer(byte value)
        {
            pty.Write(new[] { value });
        }
    }
}
