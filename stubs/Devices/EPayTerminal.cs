// Stand-in for the ePay card terminal server that Dratetia.ePay (part 001) talks to over TCP; not part of the product.
// Frames are STX, UTF-8 text, ETX, LF with '|'-separated fields. A request starts with the terminal name and the
// 3-digit message id (device info is the bare "003"); an answer starts with the id. It answers sale (010), void (014),
// confirm/reject (030), transaction copy (047), check-state (040) and device info (003), approves every amount but the
// one marked as declined (answered with error 002), and numbers its transactions itself.
// Run: StandIns.Devices.exe EPayTerminal [port [declinedAmountInMinorUnits]]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIns.Devices
{
    public class EPayTerminal : IDisposable
    {
        public const string TerminalName = "EPAY01";
        private const byte STX = 2, ETX = 3, NL = 10;

        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly Dictionary<int, Transaction> transactions = new Dictionary<int, Transaction>();
        private int lastInvoice;

        /// <summary>Amount in minor units that the terminal declines; -1 declines nothing.</summary>
        public int DeclinedAmount { get; set; } = -1;

        public int Port { get; }

        private class Transaction
        {
            public int Invoice, Amount, Type, ConfirmState;
            public bool Voided;
            public DateTime Date;
        }

        public EPayTerminal(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "EPayTerminal" }.Start();
        }

        public static int Run(string[] args)
        {
            using (var terminal = new EPayTerminal(args.Length > 0 ? int.Parse(args[0]) : 7784))
            {
                if (args.Length > 1)
                    terminal.DeclinedAmount = int.Parse(args[1]);
                Console.WriteLine("ePay terminal stand-in {0} on 127.0.0.1:{1}", TerminalName, terminal.Port);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    lock (clients)
                        clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var frame = new List<byte>();
                    int b;
                    while ((b = stream.ReadByte()) >= 0)
                    {
                        frame.Add((byte)b);
                        if (frame.Count < 3 || frame[frame.Count - 2] != ETX || b != NL)
                            continue;
                        int start = frame.IndexOf(STX) + 1;
                        var answer = Answer(Encoding.UTF8.GetString(frame.ToArray(), start, frame.Count - 2 - start));
                        frame.Clear();
                        var data = new List<byte> { STX };
                        data.AddRange(Encoding.UTF8.GetBytes(answer));
                        data.Add(ETX);
                        data.Add(NL);
                        stream.Write(data.ToArray(), 0, data.Count);
                    }
                }
                catch (Exception)
                {
                    // The till closed or reset the connection.
                }
            }
        }

        private string Answer(string request)
        {
            if (request == "003")
                return string.Join("|", "003", "SN-STANDIN-1", "StandIn", "1.0", "1.0", TerminalName);

            var f = request.Split('|');
            if (f.Length < 2)
                return Error(1004, "Invalid request type");
            if (f[0] != TerminalName)
                return Error(3, "Terminal name unknown");

            lock (transactions)
            {
                switch (f[1])
                {
                    case "040":
                        return string.Join("|", "040", TerminalName, "1");
                    case "010":
                        int amount = int.Parse(f[3]);
                        if (amount == DeclinedAmount)
                            return Error(9, "Declined");
                        return Record(New(amount, 1));
                    case "014":
                        Transaction sale;
                        if (!transactions.TryGetValue(int.Parse(f[2]), out sale) || sale.Type != 1)
                            return Error(1055, "No transaction to void");
                        if (sale.Voided)
                            return Error(1050, "Transaction already voided");
                        if (sale.Amount != int.Parse(f[3]))
                            return Error(1052, "Amount not same");
                        sale.Voided = true;
                        return Record(New(sale.Amount, 6));
                    case "030":
                        Transaction confirmed;
                        if (!transactions.TryGetValue(int.Parse(f[2]), out confirmed) || confirmed.ConfirmState != 0)
                            return Error(f[3] == "1" ? 7 : 8, "Nothing waiting for confirmation");
                        confirmed.ConfirmState = f[3] == "1" ? 1 : 2;
                        return string.Join("|", "030", TerminalName, "1");
                    case "047":
                        Transaction copy;
                        int invoice = f.Length > 2 && f[2] != "" ? int.Parse(f[2]) : lastInvoice;
                        if (!transactions.TryGetValue(invoice, out copy))
                            return Error(1056, "Transaction details not available");
                        return string.Join("|", "047", TerminalName,
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(Record(copy))), copy.ConfirmState.ToString());
                    default:
                        return Error(1004, "Invalid request type");
                }
            }
        }

        private Transaction New(int amount, int type)
        {
            var t = new Transaction { Invoice = ++lastInvoice, Amount = amount, Type = type, Date = DateTime.Now };
            transactions[t.Invoice] = t;
            return t;
        }

        private static string Error(int code, string message)
        {
            return string.Join("|", "002", TerminalName, code.ToString(), message);
        }

        /// <summary>A 010 transaction answer: field 12 is the status (1 approved), 13 the type (1 sale, 6 void).</summary>
        private static string Record(Transaction t)
        {
            var f = new string[43];
            for (int i = 0; i < f.Length; i++)
                f[i] = "";
            f[0] = "010";
            f[1] = TerminalName;
            f[2] = f[3] = t.Amount.ToString();
            f[5] = "RSD";
            f[6] = "4111********1111";
            f[7] = t.Invoice.ToString();
            f[8] = "12/30";
            f[9] = (100000 + t.Invoice).ToString();
            f[10] = "00";
            f[11] = "APPROVED";
            f[12] = "1";
            f[13] = t.Type.ToString();
            f[15] = t.Date.ToString("yy/MM/dd", CultureInfo.InvariantCulture);
            f[16] = t.Date.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            f[18] = "VISA";
            f[19] = "T0000001";
            f[22] = "1";
            f[24] = t.Invoice.ToString("000000");
            f[25] = "M000001";
            f[26] = "Demo shop";
            f[27] = "Main street 1";
            f[29] = "0";
            f[35] = "2";
            return string.Join("|", f);
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients)
                clients.ForEach(c => c.Close());
        }
    }
}
