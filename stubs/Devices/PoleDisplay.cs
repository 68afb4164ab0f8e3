// Stand-in, not part of the product: the customer pole display (20 columns, 2 lines) that 013
// Albeno.Displays.Ocd.Client drives over serial, on a socat pty. 0x0C clears the screen, 0x1F 0x24 X Y
// moves the cursor to column X of line Y (both from 1), and any other byte is a character written at
// the cursor. It keeps the screen it is sent (Lines) and prints it each time it changes.
// Usage: StandIns.Devices.exe PoleDisplay LINK   (e.g. COM4; Enter ends it)
using System;
using System.Collections.Generic;
using System.Threading;

namespace StandIns.Devices
{
    public class PoleDisplay : IDisposable
    {
        public const int Columns = 20, Rows = 2;

        readonly string link;
        readonly char[][] screen = new char[Rows][];
        readonly List<byte> move = new List<byte>();
        int x, y;
        SocatPty pty;

        public PoleDisplay(string link)
        {
            this.link = link;
            Clear();
        }

        public static int Run(string[] args)
        {
            using (var display = new PoleDisplay(args.Length > 0 ? args[0] : "COM4"))
            {
                display.Start();
                Console.WriteLine("Pole display on " + display.link + "; Enter ends it.");
                Console.ReadLine();
            }
            return 0;
        }

        public string[] Lines
        {
            get { lock (screen) return Array.ConvertAll(screen, line => new string(line)); }
        }

        public void Start()
        {
            pty = new SocatPty(link);
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            pty?.Dispose();
        }

        void Listen()
        {
            var buffer = new byte[256];
            int n;
            while ((n = pty.Input.Read(buffer, 0, buffer.Length)) > 0)
            {
                lock (screen)
                    for (int i = 0; i < n; i++) Take(buffer[i]);
                Console.WriteLine(string.Join(Environment.NewLine, Array.ConvertAll(Lines, line => "|" + line + "|")));
            }
        }

        void Take(byte b)
        {
            if (move.Count > 0 || b == 0x1F)
            {
                move.Add(b);
                if (move.Count == 2 && b != 0x24) move.Clear();
                if (move.Count < 4) return;
                x = move[2] - 1;
                y = move[3] - 1;
                move.Clear();
            }
            else if (b == 0x0C)
                Clear();
            else if (y >= 0 && y < Rows && x >= 0 && x < Columns)
                screen[y][x++] = (char)b;
        }

        void Clear()
        {
            for (int row = 0; row < Rows; row++) screen[row] = new string(' ', Columns).ToCharArray();
            x = y = 0;
        }
    }
}
