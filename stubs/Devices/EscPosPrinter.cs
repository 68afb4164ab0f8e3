// Stand-in, not part of the product: a serial ESC/POS thermal receipt printer (the one 025 ESIR_API
// prints the fiscal slip on), on a socat pty. It keeps every byte it is sent (Received) and shows the
// text as code page 1251. It answers the requests a driver reads back: DLE EOT n (real-time status)
// with 0x12, "online, no error", and GS I n (printer id) with its model id; everything else, QR
// commands (GS ( k) and cuts (GS V) included, is only recorded. Run from its command line, each text line it prints goes to its console as it
// comes, without the commands (ESC, GS, DLE and their parameters) and without what ESC = 2 sends to the display.
// Usage: StandIns.Devices.exe EscPosPrinter LINK   (e.g. COM5; Enter ends it)
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace StandIns.Devices
{
    public class EscPosPrinter : IDisposable
    {
        public const byte Status = 0x12, ModelId = 0x20;

        readonly string link;
        readonly List<byte> received = new List<byte>();
        readonly List<byte> line = new List<byte>(), command = new List<byte>();
        bool display;
        TextWriter echo = TextWriter.Null;
        SocatPty pty;

        public EscPosPrinter(string link)
        {
            this.link = link;
        }

        public static int Run(string[] args)
        {
            using (var printer = new EscPosPrinter(args.Length > 0 ? args[0] : "COM5"))
            {
                printer.echo = Console.Out;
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
                        Show(buffer[i]);
                    }
                }
            }
        }

        // Writes the line being printed to the console at its LF; a command's bytes are left out.
        void Show(byte b)
        {
            if (command.Count > 0 || b == 0x1B || b == 0x1D || b == 0x10)
            {
                command.Add(b);
                if (command.Count < Length(command)) return;
                if (command[0] == 0x1B && command[1] == '=') display = (command[2] & 1) == 0;
                command.Clear();
            }
            else if (b == 0x0A)
            {
                echo.WriteLine(Encoding.GetEncoding(1251).GetString(line.ToArray()));
                line.Clear();
            }
            else if (b >= 0x20 && !display) line.Add(b);
        }

        // The length of the command begun in `command` (ESC/GS/DLE, its letter, its parameters), int.MaxValue while unknown.
        static int Length(List<byte> command)
        {
            int c = command.Count;
            if (c < 2) return int.MaxValue;
            byte name = command[1];
            if (command[0] == 0x1B) return name == '@' || name == '2' ? 2 : name == 'p' ? 5 : 3;
            if (command[0] == 0x10) return 3;
            if (name == '(' && c >= 5 && command[3] == '0' && command[4] >= '0') return command[4] == 0x81 ? 5 : 6;  // GS ( k 0 fn [n], the QR drivers' short form
            if (name == '(') return c < 5 ? int.MaxValue : 5 + command[3] + 256 * command[4];  // GS ( fn pL pH data
            if (name == 'V') return c < 3 ? int.MaxValue : command[2] >= 65 ? 4 : 3;           // GS V m [n]
            if (name == 'k') return c < 4 ? int.MaxValue : 4 + command[3];                       // GS k m n data
            return name == 'W' || name == 'L' ? 4 : 3;
        }

        void Answer(byte value)
        {
            pty.Write(new[] { value });
        }
    }
}
