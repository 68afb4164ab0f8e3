// Stand-in, not part of the product: an Asseco (Hypercom) card terminal for 003 ECR and 021 Albeno.HypercomAsseco, on a
// socat pty (the driver's V3 serial call) and on a loopback TCP port (its TCP call, one connection per transaction).
// A request is STX STX, '00' header, FS-separated fields, ETX, LRC (XOR of the bytes after the STXs through ETX); a good
// one is answered with ACK, a bad one with NAK. Each reply is STX, fields, ETX, LRC and waits for the driver's ACK (a NAK
// resends it). Sales (types 01 and 20) are approved with message 10 and a card of its own, unless the amount is the one
// marked to decline (message 26, code 05); a void (10) takes back an approved sale of the open batch by its transaction
// number; totals (32, 33) and the close of day (30) send one message 10 per issuer and a TOTAL one, the close then opens
// the next batch. Other requests get message 26 with code 12.
// Usage: StandIns.Devices.exe AssecoTerminal LINK PORT [DECLINE_AMOUNT]   (e.g. COM6 7790 13.13; Enter ends it)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIns.Devices
{
    public class AssecoTerminal : IDisposable
    {
        class Sale { public int Number; public long Amount; public string Brand, Card, Auth, Installments; public bool Voided; }

        const byte STX = 2, ETX = 3, ACK = 6, NAK = 0x15;
        const string FS = "\x1c", Tid = "AS000001", Mid = "000000000000101";
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        static readonly string[,] Cards = { { "VISA", "4000001234567899" }, { "MASTERCARD", "5100001234567898" }, { "DINACARD", "9891001234567897" } };

        readonly object sync = new object();
        readonly List<Sale> batch = new List<Sale>();
        int lastNumber, batchNumber = 1;
        SocatPty pty;
        TcpListener listener;

        /// <summary>Sale amount (in the till's currency, e.g. 13.13) that the terminal declines.</summary>
        public decimal? DeclineAmount { get; set; }

        public int Port { get; private set; }

        public static int Run(string[] args)
        {
            using (var terminal = new AssecoTerminal())
            {
                if (args.Length > 2) terminal.DeclineAmount = decimal.Parse(args[2], CultureInfo.InvariantCulture);
                terminal.StartSerial(args.Length > 0 ? args[0] : "COM6");
                terminal.StartTcp(args.Length > 1 ? int.Parse(args[1]) : 7790);
                Console.WriteLine("Asseco terminal on " + (args.Length > 0 ? args[0] : "COM6") + " and 127.0.0.1:" + terminal.Port + "; Enter ends it.");
                Console.ReadLine();
            }
            return 0;
        }

        public void StartSerial(string link)
        {
            pty = new SocatPty(link);
            new Thread(() => Serve(pty.Input, pty.Output)) { IsBackground = true }.Start();
        }

        public void StartTcp(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            if (listener != null) listener.Stop();
            pty?.Dispose();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => { using (client) Serve(client.GetStream(), client.GetStream()); }) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        void Serve(Stream input, Stream output)
        {
            try
            {
                byte[] request;
                while ((request = ReadFrame(input)) != null)
                {
                    bool good = Lrc(request, request.Length - 1) == request[request.Length - 1];
                    Send(output, new[] { good ? ACK : NAK });
                    if (!good) continue;
                    foreach (byte[] reply in Answer(Latin1.GetString(request)))
                    {
                        // The driver acknowledges each reply before it reads the next one.
                        int answer;
                        int tries = 0;
                        do { Send(output, reply); answer = input.ReadByte(); } while (answer == NAK && ++tries < 3);
                    }
                }
            }
            catch (Exception)
            {
                // The line or the connection was closed.
            }
        }

        static void Send(Stream output, byte[] bytes)
        {
            output.Write(bytes, 0, bytes.Length);
            output.Flush();
        }

        /// <summary>A frame from STX through ETX and the LRC after it; bytes before STX are skipped. Null at the end.</summary>
        static byte[] ReadFrame(Stream input)
        {
            var frame = new List<byte>();
            int b;
            while ((b = input.ReadByte()) != -1)
            {
                if (frame.Count == 0 && b != STX) continue;
                frame.Add((byte)b);
                if (b == ETX)
                {
                    b = input.ReadByte();
                    if (b == -1) return null;
                    frame.Add((byte)b);
                    return frame.ToArray();
                }
            }
            return null;
        }

        /// <summary>XOR of the bytes after the opening STXs up to (not including) index end.</summary>
        static byte Lrc(byte[] frame, int end)
        {
            int i = 0;
            while (i < end && frame[i] == STX) i++;
            byte lrc = 0;
            for (; i < end; i++) lrc ^= frame[i];
            return lrc;
        }

        static byte[] Frame(string text)
        {
            byte[] body = Latin1.GetBytes(text + (char)ETX);
            byte[] frame = new byte[body.Length + 1];
            body.CopyTo(frame, 0);
            frame[body.Length] = Lrc(frame, body.Length);
            return frame;
        }

        IEnumerable<byte[]> Answer(string request)
        {
            string[] f = request.TrimStart((char)STX).Split((char)ETX)[0].Split(FS[0]);
            string header = f[0];
            string terminal = header.Substring(2, 2), source = header.Substring(4, 2), seq = header.Substring(6, 4);
            string type = header.Substring(10, 2), number = header.Length > 15 ? header.Substring(15) : "";
            string head = terminal + source + seq + type;
            lock (sync)
            {
                switch (type)
                {
                    case "01":
                    case "20":
                        long amount = long.Parse(f[1], CultureInfo.InvariantCulture);
                        if (DeclineAmount.HasValue && DeclineAmount.Value * 100 == amount)
                            return new[] { Error(terminal, source, "ODBIJENO", "05") };
                        int n = ++lastNumber;
                        var sale = new Sale
                        {
                            Number = n, Amount = amount, Brand = Cards[n % 3, 0], Card = Cards[n % 3, 1],
                            Auth = (n * 7919 % 1000000).ToString("D6"), Installments = f.Length > 13 ? f[13] : ""
                        };
                        batch.Add(sale);
                        return new[] { Reply(head, "02", sale, f[4], "ODOBRENO", "", "0") };
                    case "10":
                        var voided = batch.FirstOrDefault(s => !s.Voided && s.Number.ToString("D6") == number);
                        if (voided == null)
                            return new[] { Error(terminal, source, "NEPOZNATA TRANSAKCIJA", "12") };
                        voided.Voided = true;
                        return new[] { Reply(head, "02", voided, f[4], "STORNIRANO", "", "0") };
                    case "30":
                    case "32":
                    case "33":
                        var replies = new List<byte[]>();
                        long count = 0, sum = 0;
                        for (int i = 0; i < Cards.GetLength(0); i++)
                        {
                            var sales = batch.Where(s => !s.Voided && s.Brand == Cards[i, 0]).ToList();
                            count += sales.Count;
                            sum += sales.Sum(s => s.Amount);
                            replies.Add(Reply(head, "01", null, f[4], "", Totals(Cards[i, 0], sales.Count, sales.Sum(s => s.Amount)), "1"));
                        }
                        replies.Add(Reply(head, "01", null, f[4], type == "30" ? "KRAJ DANA" : "", Totals("TOTAL", count, sum), "0"));
                        if (type == "30")
                        {
                            batch.Clear();
                            batchNumber++;
                        }
                        return replies;
                    default:
                        return new[] { Error(terminal, source, "NEPODRZANA TRANSAKCIJA", "12") };
                }
            }
        }

        /// <summary>Issuer totals field: name (10), debit count (4) and amount (12), refund count (4) and amount (12).</summary>
        static string Totals(string issuer, long count, long amount)
        {
            return issuer.PadRight(10) + count.ToString("D4") + amount.ToString("D12") + "0000" + "000000000000";
        }

        /// <summary>Message 10: the header, then the fields at the places the driver reads them.</summary>
        byte[] Reply(string head, string flag, Sale sale, string currency, string display, string totals, string more)
        {
            var f = Enumerable.Repeat("", 54).ToArray();
            DateTime now = DateTime.Now;
            f[1] = "10" + head + flag + (sale == null ? 0 : sale.Number).ToString("D6") + batchNumber.ToString("D4") + now.ToString("ddMMyy") + now.ToString("HHmmss");
            f[4] = "+0";
            f[5] = currency;
            f[12] = Tid;
            f[13] = Mid;
            f[21] = display;
            f[26] = totals;
            f[27] = more;
            if (sale != null)
            {
                f[2] = sale.Amount.ToString(CultureInfo.InvariantCulture);
                f[6] = "C";
                f[7] = sale.Card;
                f[11] = sale.Auth;
                f[14] = sale.Brand;
                f[28] = sale.Installments;
                f[29] = "00";
                f[35] = batchNumber.ToString("D6") + sale.Number.ToString("D6");
            }
            return Frame((char)STX + string.Join(FS, f, 1, 53) + FS);
        }

        /// <summary>Message 26: an error with its code, which ends the driver's transaction.</summary>
        static byte[] Error(string terminal, string source, string text, string code)
        {
            return Frame((char)STX + "26" + terminal + source + "00" + text + FS + code + FS);
        }
    }
}
