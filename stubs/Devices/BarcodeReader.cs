// Stand-in, not part of the product: a serial bar-code or QR reader, as 027's Reader (kernel32 serial) and
// ReaderQR (System.IO.Ports) read it, on a socat pty. It sends each code it is given followed by a carriage
// return, the end mark both readers wait for.
// Usage: StandIns.Devices.exe BarcodeReader LINK   (e.g. COM1; each line typed is sent as one code, an empty line ends it)
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace StandIns.Devices
{
    public class BarcodeReader : IDisposable
    {
        readonly string link;
        Process socat;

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
            File.Delete(link);
            socat = Process.Start(new ProcessStartInfo("socat", "pty,link=" + link + ",raw,echo=0 STDIO")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            for (int i = 0; i < 100 && !File.Exists(link); i++) Thread.Sleep(50);
        }

        public void Send(string code)
        {
            var bytes = Encoding.UTF8.GetBytes(code + "\r");
            socat.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
            socat.StandardInput.BaseStream.Flush();
        }

        public void Dispose()
        {
            if (socat == null) return;
            socat.StandardInput.Close();
            if (!socat.WaitForExit(3000)) socat.Kill();
            socat = null;
            File.Delete(link);
        }
    }
}
