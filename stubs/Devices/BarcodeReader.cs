// Stand-in, not part of the product: a serial bar-code or QR reader, as 027's Reader (kernel32 serial) and
// ReaderQR (System.IO.Ports) read it, on a socat pty. It sends each code it is given followed by a carriage
// return, the end mark both readers wait for.
// Usage: StandIns.Devices.exe BarcodeReader LINK   (e.g. COM1; each line typed is sent as one code, an empty line ends it)
using System;
using System.Text;

namespace StandIns.Devices
{
    public class BarcodeReader : IDisposable
    {
        readonly string link;
        SocatPty pty;

        public BarcodeReader(string link)
        {
            this.link = link;
        }

        public static int Run(string[] args)
        {
            using (var reader = new BarcodeReader(args.Length > 0 ? args[0] : "COM1"))
            {
                reader.Start();
                Console.WriteLine("Bar-code reader on " + reader.link + "; type a code, an empty line ends it.");
                string line;
                while (!string.IsNullOrEmpty(line = Console.ReadLine()))
                    reader.Send(line);
            }
            return 0;
        }

        public void Start()
        {
            pty = new SocatPty(link);
        }

        public void Send(string code)
        {
            pty.Write(Encoding.UTF8.GetBytes(code + "\r"));
        }

        public void Dispose()
        {
            pty?.Dispose();
            pty = null;
        }
    }
}
