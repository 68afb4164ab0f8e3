// Stand-in, not part of the product: a fiscal printer of the framed protocol the Fp* drivers speak (023, 027), on a
// socat pty. A request is 01, LEN, SEQ, CMD, data, 05, BCC (4 digits 0x30+nibble of the sum LEN..05), 03, with LEN =
// 0x20 + the bytes from LEN through 05. The answer is 01, LEN, SEQ, CMD, data, 04, six status bytes, 05, BCC, 03; a
// request with a bad BCC gets NAK (0x15). Status bytes keep bit 7 set; byte 0 bit 5 is the general error (an unknown
// command), byte 2 bit 3/bit 5 an open receipt/document, byte 5 bit 3 "fiscalized".
// Commands: 0x4A status; 0x53 tax rates ("1,<used flags>,<rate 1>,...,<rate 9>"); 0x63 owner (header line); 0x5A
// diagnostic info (DiagnosticInfo: version, checksum, switches, country, serial); 0x3D set / 0x3E read the clock
// (dd-MM-yy HH:mm:ss); 0x45 reports ("0..." Z: the day's report number goes up; "1"/"2" X; on the Macedonian model "2"/"3"
// X and any other a Z); 0x44 the Z reports still free in the fiscal memory (1830 less those made); 0x6B PLU records
// (I info "name length,capacity,count"; P/p program "<tariff><ptr>,<price>,<name>"; D<ptr> or DA delete; F/N first/next
// found "P,ptr,tariff,price,0,name" or "F"); 0x6F PLU report; 0x26/0x2A/0x27 open/print/close a non-fiscal document.
// Fiscal receipts: 0x30 opens one (answer "<all receipts>,<fiscal receipts>"), 0x34 sells a programmed PLU
// ("S[-]<ptr>[*qty][#price]") or an item it does not keep ("<code> <name> TAB <group><+|-><price>[*qty]"), 0x35 takes a payment ("<type><amount>", answer D<still due> or R<change>), 0x38 closes it
// once paid (its items go to the day's totals per tax group), 0x4C "T" tells the open receipt ("<open>,<items>,<total
// cents>,<paid cents>"), 0x6B "R<ptr>" reads one PLU. X and Z reports answer "<number>,<day's total>,<each group's
// total>" in hundredths (the Macedonian model without the day's total) and keep the day's totals of tax groups 1 to 5
// (ReportTotals; Groups: the group letters, as the printer prints them); a Z clears them.
// 0x2B "<line 0-9><text>" sets a header line and 0x66 "<operator>,<password>,<name>" an operator's name, both printed
// at the top of each receipt (the operator's as "Operator <name>"); 0x6A opens the drawer (Drawer counts the openings);
// 0x21 clears and 0x64 sets the customer display's text (Display).
// A frame starts afresh at each 01 (bytes before it, e.g. a probe's GS I 1, are dropped).
// 0x61 tells the rates ("<rate 1>,...,<rate 9>"). The Macedonian model (country MK): diagnostic info "FX1 x.xxMK …" with
// the serial in field 5, 0x61 with the used rates only, groups A B C D and then the Cyrillic À Á Â Ã (items marked "@").
// Printed lists what the printer printed (receipts, reports and document lines); run from its command line, each goes to its console as it prints,
// a receipt followed by its sold lines (name, quantity x price = amount, group) and payments, a report by its totals.
// Usage: StandIns.Devices.exe FiscalPrinter LINK [SERIAL [COUNTRY]]   (e.g. COM1 DT000001, COM3 DT000001 MK; Enter ends it)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace StandIns.Devices
{
    public class FiscalPrinter : IDisposable
    {
        const byte SOH = 1, ETX = 3, EOT = 4, ENQ = 5, NAK = 0x15;
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        readonly object sync = new object();
        readonly SortedDictionary<int, string> records = new SortedDictionary<int, string>();
        readonly SocatPty pty;
        TimeSpan clock = TimeSpan.Zero;
        int zReports, documents, next;
        bool documentOpen, receiptOpen;
        int receipts, fiscalReceipts;
        string receiptOperator;
        readonly Dictionary<string, string> operators = new Dictionary<string, string>();
        decimal paid;
        readonly List<KeyValuePair<char, decimal>> sold = new List<KeyValuePair<char, decimal>>();
        readonly Dictionary<char, decimal> day = new Dictionary<char, decimal>();

        public string Owner = "DEMO PREDUZECE D.O.O.";
        public string Serial;
        public string DiagnosticInfo;
        public readonly bool Macedonian;
        public decimal[] Rates = { 20m, 10m, 0m, 0m, 0m, 0m, 0m, 0m, 0m };
        public bool[] Used = { true, true, true, false, false, false, false, false, false };
        public int Capacity = 1000;
        public string Groups = "\u00C0\u00C3\u00C4\u0080\u00C5\u00C6\u00C8\u00A3\u00CA";
        public readonly List<string> Printed = new List<string>();
        public readonly string[] Headers = new string[10];
        public int Drawer;
        public string Display = string.Empty;
        public string ReportTotals { get; private set; }
        TextWriter echo = TextWriter.Null;
        // Shown on the console after the next printed lines: a receipt's sold lines and payments, a report's totals.
        readonly List<string> shown = new List<string>();

        public static int Run(string[] args)
        {
            using (var printer = new FiscalPrinter(args.Length > 0 ? args[0] : "COM1", args.Length > 1 ? args[1] : "DT000001", args.Length > 2 ? args[2] : "SR"))
            {
                printer.echo = Console.Out;
                Console.WriteLine("Fiscal printer " + printer.Serial + " on " + (args.Length > 0 ? args[0] : "COM1") + "; Enter ends it.");
                Console.ReadLine();
            }
            return 0;
        }

        public FiscalPrinter(string link, string serial, string country = "SR")
        {
            Serial = serial;
            Macedonian = country == "MK";
            DiagnosticInfo = Macedonian ? "FX1 1.50MK 01Jan26 1200,FFFF,00000000,MK,FM000001," + serial : "1.50SR 01Jan26 1200,FFFF,00000000,SR," + serial;
            if (Macedonian) Groups = "ABCD\u00C0\u00C1\u00C2\u00C3";
            pty = new SocatPty(link);
            new Thread(() => Serve(pty.Input, pty.Output)) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            pty.Dispose();
        }

        void Serve(Stream input, Stream output)
        {
            try
            {
                var frame = new List<byte>();
                int b;
                while ((b = input.ReadByte()) != -1)
                {
                    if (b == SOH) frame.Clear();
                    else if (frame.Count == 0) continue;
                    frame.Add((byte)b);
                    if (b != ETX) continue;
                    byte[] request = frame.ToArray();
                    frame.Clear();
                    byte[] reply = request.Length >= 10 && request[request.Length - 6] == ENQ && Bcc(request, 1, request.Length - 6).SequenceEqual(request.Skip(request.Length - 5).Take(4))
                        ? Answer(request[2], request[3], Latin1.GetString(request, 4, request.Length - 10))
                        : new[] { NAK };
                    output.Write(reply, 0, reply.Length);
                    output.Flush();
                }
            }
            catch (Exception)
            {
                // The line was closed.
            }
        }

        /// <summary>The four BCC digits: the sum of bytes [from, to] as 0x30 + each nibble.</summary>
        static byte[] Bcc(byte[] bytes, int from, int to)
        {
            int sum = 0;
            for (int i = from; i <= to; i++) sum += bytes[i];
            return new[] { (byte)(0x30 + (sum >> 12 & 15)), (byte)(0x30 + (sum >> 8 & 15)), (byte)(0x30 + (sum >> 4 & 15)), (byte)(0x30 + (sum & 15)) };
        }

        byte[] Answer(byte seq, byte cmd, string data)
        {
            string answer;
            bool error = false;
            lock (sync)
            {
                int printed = Printed.Count;
                answer = Execute(cmd, data);
                if (Printed.Count > printed) { foreach (string line in Printed.Skip(printed).Concat(shown)) echo.WriteLine(line); shown.Clear(); }
                if (answer == null) { error = true; answer = string.Empty; }
            }
            var body = new List<byte> { 0, seq, cmd };
            body.AddRange(Latin1.GetBytes(answer));
            body.Add(EOT);
            body.AddRange(new byte[] { (byte)(0x80 | (error ? 0x20 : 0)), 0x80, (byte)(0x80 | (documentOpen ? 0x20 : 0) | (receiptOpen ? 0x08 : 0)), 0x80, 0x80, 0x80 | 0x08 });
            body.Add(ENQ);
            body[0] = (byte)(0x20 + body.Count);
            var frame = new List<byte> { SOH };
            frame.AddRange(body);
            byte[] bytes = frame.ToArray();
            frame.AddRange(Bcc(bytes, 1, bytes.Length - 1));
            frame.Add(ETX);
            return frame.ToArray();
        }

        /// <summary>The data of the answer, or null for a command the printer does not know.</summary>
        string Execute(byte cmd, string data)
        {
            switch (cmd)
            {
                case 0x4A: return string.Empty;
                case 0x53: return "1," + string.Concat(Used.Select(u => u ? "1" : "0")) + "," + string.Join(",", Rates.Select(r => r.ToString("0.00", CultureInfo.InvariantCulture)));
                case 0x61: return string.Join(",", Rates.Where((r, i) => Used[i] || !Macedonian).Select(r => r.ToString("0.00", CultureInfo.InvariantCulture)));
                case 0x2B:
                    if (data.Length == 0 || !char.IsDigit(data[0])) return null;
                    Headers[data[0] - '0'] = data.Substring(1);
                    return string.Empty;
                case 0x66:
                    string[] user = data.Split(new[] { ',' }, 3);
                    if (user.Length < 3) return null;
                    operators[user[0]] = user[2];
                    return string.Empty;
                case 0x6A:
                    Drawer++;
                    return string.Empty;
                case 0x21:
                case 0x64:
                    Display = cmd == 0x21 ? string.Empty : data;
                    return string.Empty;
                case 0x63: return Owner.PadRight(10);
                case 0x5A: return DiagnosticInfo;
                case 0x3E: return (DateTime.Now + clock).ToString("dd-MM-yy HH:mm:ss", CultureInfo.InvariantCulture);
                case 0x3D:
                    clock = DateTime.ParseExact(data.Trim(), "dd-MM-yy HH:mm:ss", CultureInfo.InvariantCulture) - DateTime.Now;
                    return string.Empty;
                case 0x45:
                    bool z = Macedonian ? data != "2" && data != "3" : data.StartsWith("0");
                    if (z) zReports++;
                    decimal[] sums = Groups.Select(g => day.TryGetValue(g, out decimal t) ? t : 0m).ToArray();
                    string totals = string.Join(",", sums.Take(5).Select(t => t.ToString("0.00", CultureInfo.InvariantCulture)));
                    Printed.Add(z ? "Z report " + zReports : "X report");
                    ReportTotals = totals;
                    shown.Add("Totals " + totals);
                    if (z) day.Clear();
                    return zReports.ToString("0000") + (Macedonian ? "" : "," + (long)(sums.Sum() * 100)) + "," + string.Join(",", sums.Select(t => (long)(t * 100)));
                case 0x44: return (1830 - zReports).ToString(CultureInfo.InvariantCulture);
                case 0x30:
                    if (receiptOpen || documentOpen) return null;
                    receiptOpen = true;
                    receiptOperator = data.Split(',', ';')[0];
                    sold.Clear();
                    paid = 0;
                    return Counters();
                case 0x34: return Sale(data);
                case 0x35:
                    decimal amount;
                    // Text lines may come before the payment, the last one after a TAB.
                    data = data.Substring(data.LastIndexOf('\t') + 1);
                    if (!receiptOpen || sold.Count == 0 || data.Length < 2 || !decimal.TryParse(data.Substring(1), NumberStyles.Number, CultureInfo.InvariantCulture, out amount)) return null;
                    paid += amount;
                    decimal due = Total() - paid;
                    shown.Add("Payment " + data[0] + " " + amount.ToString("0.00", CultureInfo.InvariantCulture) + (due > 0 ? ", due " : ", change ") + Math.Abs(due).ToString("0.00", CultureInfo.InvariantCulture));
                    return due > 0 ? "D" + due.ToString("0.00", CultureInfo.InvariantCulture) : "R" + (-due).ToString("0.00", CultureInfo.InvariantCulture);
                case 0x38:
                    if (!receiptOpen || paid < Total()) return null;
                    foreach (var item in sold) day[item.Key] = (day.TryGetValue(item.Key, out decimal sum) ? sum : 0m) + item.Value;
                    receipts++;
                    fiscalReceipts++;
                    receiptOpen = false;
                    Printed.AddRange(Headers.Where(h => !string.IsNullOrEmpty(h)));
                    if (operators.TryGetValue(receiptOperator, out string name)) Printed.Add("Operator " + name);
                    Printed.Add("Receipt " + fiscalReceipts + " " + Total().ToString("0.00", CultureInfo.InvariantCulture));
                    return Counters();
                case 0x4C:
                    return (receiptOpen ? "1," : "0,") + sold.Count + "," + (long)(Total() * 100) + "," + (long)(paid * 100);
                case 0x6F:
                    Printed.Add("PLU report");
                    return string.Empty;
                case 0x26:
                    documentOpen = true;
                    return (++documents % 10000).ToString("0000");
                case 0x2A:
                    Printed.Add(data);
                    return string.Empty;
                case 0x27:
                    documentOpen = false;
                    return string.Empty;
                case 0x6B: return Plu(data);
                default: return null;
            }
        }

        string Counters()
        {
            return (receipts % 10000).ToString("0000") + "," + (fiscalReceipts % 10000).ToString("0000");
        }

        decimal Total()
        {
            return sold.Sum(item => item.Value);
        }

        string Sale(string data)
        {
            if (!receiptOpen) return null;
            if (!data.StartsWith("S")) return FreeSale(data);
            bool back = data.StartsWith("S-");
            string[] parts = data.Substring(back ? 2 : 1).Split('#');
            string[] ptrQuantity = parts[0].Split('*');
            string record;
            if (!records.TryGetValue(int.Parse(ptrQuantity[0], CultureInfo.InvariantCulture), out record)) return null;
            string[] fields = record.Split(new[] { ',' }, 4);
            decimal price = decimal.Parse(parts.Length > 1 ? parts[1] : fields[1], CultureInfo.InvariantCulture);
            decimal quantity = ptrQuantity.Length > 1 ? decimal.Parse(ptrQuantity[1], CultureInfo.InvariantCulture) : 1m;
            decimal amount = Math.Round(price * quantity, 2, MidpointRounding.AwayFromZero) * (back ? -1 : 1);
            return Sold(fields[3], fields[0][0], quantity, price, amount);
        }

        // A sale of an item the printer does not keep: "<code> <name> TAB <group><+|-><price>[*qty]".
        string FreeSale(string data)
        {
            int tab = data.LastIndexOf('\t');
            if (tab < 0 || data.Length < tab + 4) return null;
            string[] priceQuantity = data.Substring(tab + 3).Split('*');
            decimal price = decimal.Parse(priceQuantity[0], CultureInfo.InvariantCulture);
            decimal quantity = priceQuantity.Length > 1 ? decimal.Parse(priceQuantity[1], CultureInfo.InvariantCulture) : 1m;
            decimal amount = Math.Round(price * quantity, 2, MidpointRounding.AwayFromZero) * (data[tab + 2] == '-' ? -1 : 1);
            return Sold(data.Substring(0, tab), data[tab + 1], quantity, price, amount);
        }

        // A sold line: counted in the receipt's total and kept to be shown after the receipt.
        string Sold(string name, char group, decimal quantity, decimal price, decimal amount)
        {
            sold.Add(new KeyValuePair<char, decimal>(group, amount));
            shown.Add(name + " " + quantity.ToString(CultureInfo.InvariantCulture) + " x " + price.ToString("0.00", CultureInfo.InvariantCulture) + " = " + amount.ToString("0.00", CultureInfo.InvariantCulture) + " " + group);
            return "P," + amount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        string Plu(string data)
        {
            if (data.Length == 0) return null;
            switch (data[0])
            {
                case 'I': return "32," + Capacity + "," + records.Count;
                case 'R':
                    string record;
                    return records.TryGetValue(int.Parse(data.Substring(1), CultureInfo.InvariantCulture), out record) ? "P," + data.Substring(1) + "," + record : "F";
                case 'P':
                case 'p':
                    string[] fields = data.Substring(2).Split(new[] { ',' }, 3);
                    int ptr = int.Parse(fields[0], CultureInfo.InvariantCulture);
                    if (ptr < 1 || fields.Length < 3) return null;
                    records[ptr] = data[1] + "," + fields[1] + ",0," + fields[2];
                    return string.Empty;
                case 'D':
                    if (data == "DA") records.Clear();
                    else records.Remove(int.Parse(data.Substring(1), CultureInfo.InvariantCulture));
                    return string.Empty;
                case 'F':
                case 'N':
                    var found = records.Where(r => data[0] == 'F' || r.Key > next).Take(1).ToList();
                    if (found.Count == 0) return "F";
                    next = found[0].Key;
                    return "P," + next + "," + found[0].Value;
                default: return null;
            }
        }
    }
}
