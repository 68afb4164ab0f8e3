// Stand-in, not part of the product: the CS300 checkout scale that 006 Albeno.Ixnenor.Cs300.Core talks
// to over serial, on a socat pty. Requests open with EOT (0x04); it answers them as the driver reads them:
//   EOT STX 01|03|04|05 ESC price(6, cents) [ESC tare(4)] [ESC text(13)] ETX  unit data -> ACK
//   EOT ENQ                               weight -> STX 02 ESC 3 ESC weight(5, g) ESC price(6) ESC total(6) ETX,
//                                         or NAK (no unit price: error 11; weight 0: error 30)
//   EOT STX 08 ETX                        status -> STX 09 ESC error(2) ETX (the last request's error)
//   EOT STX 10 ESC field1(4 hex) field2(4 hex) ETX   log-on answer -> STX 11 ESC 1 ETX, or STX 11 ESC 0 ETX
// Until a till has logged on, each request gets the challenge STX 11 ESC 2 L R ETX (L, R: rotation counts,
// one hex digit each); the answer is right when field1 is the checksum (1111 hex unless given) rotated
// left L times. The weight in kg is what a test sets (Weight) or a person types.
// Usage: StandIns.Devices.exe Cs300Scale LINK [CHECKSUM_HEX]   (e.g. COM5; type a weight such as 1.25, an empty line ends it)
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace StandIns.Devices
{
    public class Cs300Scale : IDisposable
    {
        const byte EOT = 0x04, STX = 0x02, ETX = 0x03, ENQ = 0x05, ACK = 0x06, NAK = 0x15, ESC = 0x1B;

        readonly string link;
        readonly ushort checksum;
        readonly Random random = new Random();
        SocatPty pty;
        int left, right;
        long unitPrice;
        string error = "00";

        public decimal Weight { get; set; }
        public bool LoggedOn { get; private set; }

        public Cs300Scale(string link, ushort checksum = 0x1111)
        {
            this.link = link;
            this.checksum = checksum;
        }

        public static int Run(string[] args)
        {
            using (var scale = new Cs300Scale(args.Length > 0 ? args[0] : "COM5",
                args.Length > 1 ? ushort.Parse(args[1], NumberStyles.HexNumber) : (ushort)0x1111))
            {
                scale.Start();
                Console.WriteLine("CS300 scale on " + scale.link + "; type a weight in kg, an empty line ends it.");
                string line;
                while (!string.IsNullOrEmpty(line = Console.ReadLine()))
                    scale.Weight = decimal.Parse(line, CultureInfo.InvariantCulture);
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
            var request = new MemoryStream();
            int b;
            while ((b = pty.Input.ReadByte()) >= 0)
            {
                if (b == EOT) request.SetLength(0);
                request.WriteByte((byte)b);
                if (b == ETX || (b == ENQ && request.Length == 2))
                    pty.Write(Answer(request.ToArray()));
            }
        }

        byte[] Answer(byte[] request)
        {
            string text = Encoding.ASCII.GetString(request);
            string record = request[1] == ENQ ? "ENQ" : text.Substring(2, 2);
            Console.WriteLine("request " + record + (LoggedOn ? "" : " (not logged on)"));
            if (record == "10")
            {
                ushort field1 = ushort.Parse(text.Substring(5, 4), NumberStyles.HexNumber);
                LoggedOn = field1 == (ushort)((checksum << left) | (checksum >> (16 - left)));
                return Frame("11", LoggedOn ? "1" : "0");
            }
            if (!LoggedOn)
            {
                left = random.Next(1, 16);
                right = random.Next(1, 16);
                return Frame("11", "2" + left.ToString("X") + right.ToString("X"));
            }
            if (record == "08")
                return Frame("09", error);
            if (record == "ENQ")
            {
                long grams = (long)Math.Round(Weight * 1000);
                error = unitPrice == 0 ? "11" : grams <= 0 ? "30" : "00";
                if (error != "00") return new[] { NAK };
                long total = (long)Math.Round(grams * unitPrice / 1000m);
                return Frame("02", "3" + (char)ESC + grams.ToString("00000") + (char)ESC + unitPrice.ToString("000000") + (char)ESC + total.ToString("000000"));
            }
            unitPrice = long.Parse(text.Substring(5, 6));
            error = "00";
            Console.WriteLine("unit price " + (unitPrice / 100m).ToString(CultureInfo.InvariantCulture) + (request.Length > 12 ? " " + text.Substring(12, request.Length - 13) : ""));
            return new[] { ACK };
        }

        static byte[] Frame(string record, string data)
        {
            return Encoding.ASCII.GetBytes((char)STX + record + (char)ESC + data + (char)ETX);
        }
    }
}
