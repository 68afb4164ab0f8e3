// Stand-in, not part of the product: the Ingenico/Bull PIN pad that 015 Albeno.IngenicoBull talks
// to over a serial line through 002 ECR_API, on a socat pty (link COMn). Frames are STX, message,
// ETX, XOR checksum; every whole frame is answered with ACK. It answers login, logout, authorisation
// (sale, installments, cash back), void of an approved transaction, activation of a gift card (type 51,
// the card's number and expiry as track 1, "PAN=YYMM": the card keeps the amount it is activated with,
// a second activation is declined), last transaction data and close day with the card totals it has
// kept, and sends PIN entry and processing status events during an authorisation.
// Usage: StandIns.Devices.exe BullPinPad COM3 [declined amount in hundredths]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace StandIns.Devices
{
    public class BullPinPad : IDisposable
    {
        private const byte STX = 0x02, ETX = 0x03, ACK = 0x06, FS = 0x1c;
        private const string Tid = "12345678";
        private static readonly Encoding Latin2 = Encoding.GetEncoding("iso-8859-2");

        private readonly string link;
        private readonly SocatPty pty;

        private class Transaction
        {
            public uint Number;
            public ulong Amount;
            public string Code;
            public bool Void;
        }

        // Approved transactions of the open batch, and the replies given by request sequence number.
        private readonly List<Transaction> batch = new List<Transaction>();
        private readonly Dictionary<string, string> replies = new Dictionary<string, string>();
        private uint transactionNumber;
        private ushort batchNumber = 1;

        /// <summary>Gift cards activated, by number: the amount (hundredths) each was activated with.</summary>
        public Dictionary<string, ulong> GiftCards { get; private set; }

        /// <summary>An authorisation of this amount (hundredths) is refused.</summary>
        public ulong DeclinedAmount { get; set; }

        /// <summary>When false the pad neither acknowledges nor answers.</summary>
        public bool Acknowledges { get; set; }

        /// <summary>When false the pad acknowledges requests but never answers them.</summary>
        public bool Answers { get; set; }

        /// <summary>Cashier ids of the logins received, in order.</summary>
        public List<string> Logins { get; private set; }

        public BullPinPad(string link)
        {
            this.link = Path.GetFullPath(link);
            Acknowledges = true;
            Answers = true;
            Logins = new List<string>();
            GiftCards = new Dictionary<string, ulong>();
            pty = new SocatPty(this.link);
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static int Run(string[] args)
        {
            using (var pad = new BullPinPad(args.Length > 0 ? args[0] : "COM3"))
            {
                pad.DeclinedAmount = args.Length > 1 ? ulong.Parse(args[1]) : 0;
                Console.WriteLine("PIN pad on {0}; Enter or end of input stops it.", pad.link);
                Console.ReadLine();
            }
            return 0;
        }

        public void Dispose()
        {
            pty.Dispose();
        }

        private void Serve()
        {
            var frame = new List<byte>();
            bool inFrame = false;
            var buffer = new byte[1024];
            try
            {
                int count;
                while ((count = pty.Input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    foreach (byte b in buffer.Take(count))
                    {
                        if (!inFrame) { inFrame = b == STX; continue; }
                        frame.Add(b);
                        if (frame.Count < 2 || frame[frame.Count - 2] != ETX) continue;
                        byte[] message = frame.Take(frame.Count - 2).ToArray();
                        bool valid = frame.Take(frame.Count - 1).Aggregate((byte)0, (x, y) => (byte)(x ^ y)) == frame[frame.Count - 1];
                        frame.Clear();
                        inFrame = false;
                        if (!valid || !Acknowledges) continue;
                        pty.Write(new[] { ACK });
                        if (Answers) Handle(Latin2.GetString(message));
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        private void Send(string id, string header, string body)
        {
            byte[] message = Latin2.GetBytes(id + header + body).Concat(new[] { ETX }).ToArray();
            byte lrc = message.Aggregate((byte)0, (x, y) => (byte)(x ^ y));
            byte[] frame = new[] { STX }.Concat(message).Concat(new[] { lrc }).ToArray();
            pty.Write(frame);
        }

        private void Handle(string message)
        {
            string id = message.Substring(0, 2), header = message.Substring(2, 8), body = message.Substring(10);
            if (id == "01") Administrative(header, body.Substring(0, 2), body.Substring(2));
            else if (id == "00") Authorisation(header, body);
            else Send("22", header, "NEPOZNATA PORUKA");
        }

        private void Administrative(string header, string command, string info)
        {
            if (command == "01") Logins.Add(info.Substring(1, info.IndexOf(';') - 1));
            string data = "";
            if (command == "03")
            {
                // Record ready events: start of the log, totals of the one card kind, end of the log.
                string ids = Tid + ";" + batchNumber.ToString("0000") + ";";
                var debits = batch.Where(t => !t.Void).ToList();
                var credits = batch.Where(t => t.Void).ToList();
                ulong debitAmount = (ulong)debits.Sum(t => (decimal)t.Amount), creditAmount = (ulong)credits.Sum(t => (decimal)t.Amount);
                Send("83", header, "00;" + ids);
                Send("83", header, string.Format("02;VISA;{0};{1};{2};{3};0;0;", debits.Count, debitAmount, credits.Count, creditAmount));
                Send("83", header, "01;" + ids);
                data = Latin2.GetString(new[] { FS }) + (debits.Count + credits.Count) + ";" + (debitAmount - creditAmount);
                batch.Clear();
                batchNumber++;
            }
            Send("11", header, command + "00" + data);
        }

        private void Authorisation(string header, string body)
        {
            string[] fields = body.Split((char)FS);
            string type = fields[0].Substring(0, 2);
            if (type == "40")
            {
                string stored;
                Send("10", header, replies.TryGetValue(header.Substring(4), out stored) ? stored : Reply("40", "18", new Transaction(), "ODBIJENO"));
                return;
            }
            ulong amount = fields[1] == "" ? 0 : ulong.Parse(fields[1]);
            Send("82", header, "00");
            Send("75", header, "00");
            Send("75", header, "01");
            Send("82", header, "02");
            string flag = "02";
            var transaction = new Transaction { Amount = amount };
            if (type == "10")
            {
                // A void names the transaction number and authorisation code of an approved sale.
                uint number = uint.Parse(fields[0].Substring(5));
                var sale = batch.FirstOrDefault(t => t.Number == number && t.Code == fields[8] && !t.Void);
                if (sale == null || batch.Any(t => t.Number == number && t.Void)) flag = "18";
                else batch.Add(transaction = new Transaction { Number = number, Amount = sale.Amount, Code = sale.Code, Void = true });
            }
            else if (amount == DeclinedAmount) flag = "04";
            else if (type == "51")
            {
                // A gift card is activated once, with the amount loaded on it; it is no card payment of the batch.
                string card = fields[7].Split('=')[0];
                if (card == "" || GiftCards.ContainsKey(card)) flag = "04";
                else
                {
                    GiftCards[card] = amount;
                    transactionNumber++;
                    transaction = new Transaction { Number = transactionNumber, Amount = amount, Code = "G" + transactionNumber.ToString("00000") };
                }
            }
            else
            {
                transactionNumber++;
                batch.Add(transaction = new Transaction { Number = transactionNumber, Amount = amount, Code = "A" + transactionNumber.ToString("00000") });
            }
            Send("82", header, "03");
            string reply = Reply(type, flag, transaction, flag == "02" ? "ODOBRENO" : "ODBIJENO");
            replies[header.Substring(4)] = reply;
            Send("10", header, reply);
            Send("82", header, "01");
        }

        private string Reply(string type, string flag, Transaction transaction, string display)
        {
            return type + flag + transaction.Number.ToString("000000") + batchNumber.ToString("0000") + DateTime.Now.ToString("ddMMyyHHmmss") +
                (char)FS + string.Join(((char)FS).ToString(), "1", transaction.Amount.ToString(), "", "+2", "941", "C", "************1234",
                "****", "", "", "01", flag == "02" ? transaction.Code : "", "", Tid,
                "000000000123456", "VISA", type == "10" ? "STORNO" : type == "51" ? "AKTIVACIJA" : "PRODAJA", "RSD", "PRODAVNICA", "ULICA 1", "", "", display,
                "", "", "", "", "", "", "", "A0000000031010", "VISA DEBIT");
        }
    }
}
