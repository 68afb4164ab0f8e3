// Stand-in, not part of the product: a BankSoft card terminal on a socat pty (parts 028 PriteRio and 032 PosEcrDll).
// Frames are STX data ETX LRC (LRC = XOR of the bytes after STX through ETX). A good request is answered with ACK and
// then its reply frame, a bad one with NAK; a NAK from the till resends the last reply. It approves sales (types 01
// and 20) unless the amount is the one marked to decline, voids an approved sale found by its auth code and
// transaction number (type 06), and closes the day (type 91) with the totals of the day's sales per currency.
// A request that is not the 56-byte frame 032 builds is answered with NAK, like one with a bad LRC.
// Usage: StandIns.Devices.exe BankSoftTerminal LINK [DECLINE_AMOUNT]   (e.g. COM3 13.13; Enter ends it)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace StandIns.Devices
{
    public class BankSoftTerminal : IDisposable
    {
        class Sale { public string Auth, Txn, Currency; public long Amount; public bool Voided; }

        readonly string link;
        readonly List<Sale> sales = new List<Sale>();
        readonly object writeLock = new object();
        SocatPty pty;
        byte[] pending;
        int counter, batch = 1;

        public decimal? DeclineAmount { get; set; }
        public string Currency { get; set; } = "0941";
        public bool CorruptNextReply { get; set; }
        // the next good request's ACK goes out in one write with its reply but for the reply's ETX and LRC
        public bool AckJoinsReply { get; set; }
        public int NaksReceived { get; private set; }

        public BankSoftTerminal(string link) { this.link = link; }

        public static int Run(string[] args)
        {
            using (var terminal = new BankSoftTerminal(args.Length > 0 ? args[0] : "COM3"))
            {
                if (args.Length > 1) terminal.DeclineAmount = decimal.Parse(args[1], CultureInfo.InvariantCulture);
                terminal.Start();
                Console.WriteLine("BankSoft terminal on " + terminal.link + "; Enter ends it.");
                Console.ReadLine();
            }
            return 0;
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
            var frame = new MemoryStream();
            bool inFrame = false, wantLrc = false;
            var buffer = new byte[1024];
            int n;
            while ((n = pty.Input.Read(buffer, 0, buffer.Length)) > 0)
                for (int i = 0; i < n; i++)
                {
                    byte b = buffer[i];
                    if (wantLrc)
                    {
                        wantLrc = inFrame = false;
                        byte[] data = frame.ToArray();
                        bool good = Lrc(data, 1, data.Length) == b && data.Length == 55;
                        if (!good || !AckJoinsReply) Write(new[] { good ? (byte)0x06 : (byte)0x15 });
                        // answered on its own thread, so an ACK the till sends late for the last reply is read first
                        string request = Encoding.ASCII.GetString(data, 1, data.Length - 2);
                        if (good) new Thread(() => Answer(request)) { IsBackground = true }.Start();
                    }
                    else if (inFrame)
                    {
                        frame.WriteByte(b);
                        wantLrc = b == 0x03;
                    }
                    else if (b == 0x02)
                    {
                        inFrame = true;
                        pending = null;
                        frame = new MemoryStream();
                        frame.WriteByte(b);
                    }
                    else if (b == 0x15 && pending != null)
                    {
                        NaksReceived++;
                        Write(pending);
                    }
                    else if (b == 0x06)
                        pending = null;
                }
        }

        static byte Lrc(byte[] data, int from, int to)
        {
            byte lrc = 0;
            for (int i = from; i < to; i++) lrc ^= data[i];
            return lrc;
        }

        // request: BS201, ecr(4), command no(4), type(2), amount(12), instalments(2), instalment amount(12), auth code(6), process id(6)
        void Answer(string request)
        {
            string ecr = request.Substring(5, 4), number = request.Substring(9, 4), type = request.Substring(13, 2);
            long amount = long.Parse(request.Substring(15, 12));
            string auth = request.Substring(41, 6).Trim(), processId = request.Substring(47, 6);
            string code = "000", txn = "", eod = "";
            if (type == "01" || type == "20")
            {
                if (DeclineAmount.HasValue && amount == (long)(DeclineAmount.Value * 100)) code = "051";
                else
                {
                    txn = (++counter).ToString("D6");
                    auth = ((counter * 7919 + amount) % 1000000).ToString("D6");
                    sales.Add(new Sale { Auth = auth, Txn = txn, Currency = Currency, Amount = amount });
                }
            }
            else if (type == "06")
            {
                var sale = sales.FirstOrDefault(s => !s.Voided && s.Auth == auth && int.Parse(s.Txn) == int.Parse(processId));
                if (sale == null) code = "012";
                else { sale.Voided = true; amount = sale.Amount; txn = sale.Txn; }
            }
            else if (type == "91")
            {
                var totals = sales.Where(s => !s.Voided).GroupBy(s => s.Currency).OrderBy(g => g.Key).ToList();
                eod = totals.Count.ToString("D2") + string.Concat(totals.Select(g => g.Key + g.Sum(s => s.Amount).ToString("D12")));
                sales.Clear();
                batch++;
            }
            else code = "012";

            if (code != "000") auth = "";
            DateTime now = DateTime.Now;
            string head = "BS" + ecr + number + type + amount.ToString("D12") + "00" + code + auth.PadRight(6) + "0" + type
                + new string(' ', 24) + "BS000001" + batch.ToString("D6") + txn.PadRight(6) + (txn == "" ? "" : "411111******1111").PadRight(19)
                + now.ToString("yyMMdd") + now.ToString("HHmm") + "BS0000000000001" + "051" + "00" + "1" + (now.ToString("yyMMdd") + txn).PadRight(12)
                + "0000000000" + "A0000000031010".PadRight(32) + (counter * 1000003L + amount).ToString("X16") + "VISA".PadRight(32) + "013";
            // network 013 sends its host text in ISO-8859-5
            string text = code == "000" ? "ОДОБРЕНО" : "ОДБИЈЕНО";
            byte[] data = Encoding.ASCII.GetBytes(head).Concat(Encoding.GetEncoding("ISO-8859-5").GetBytes(text.PadRight(40)))
                .Concat(Encoding.ASCII.GetBytes(eod)).Concat(new byte[] { 0x03 }).ToArray();
            var reply = new[] { (byte)0x02 }.Concat(data).Concat(new[] { Lrc(data, 0, data.Length) }).ToArray();
            Thread.Sleep(200);
            pending = reply;
            if (CorruptNextReply)
            {
                CorruptNextReply = false;
                reply = (byte[])reply.Clone();
                reply[reply.Length - 1] ^= 0xFF;
            }
            if (AckJoinsReply)
            {
                AckJoinsReply = false;
                Write(new byte[] { 0x06 }.Concat(reply.Take(reply.Length - 2)).ToArray());
                Thread.Sleep(200);
                reply = reply.Skip(reply.Length - 2).ToArray();
            }
            Write(reply);
        }

        void Write(byte[] bytes)
        {
            lock (writeLock) pty.Write(bytes);
        }
    }
}
