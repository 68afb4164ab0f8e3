// Stand-in, not part of the product: the Digi DS-980 scale's weight stream that 027's Digi980 reads over
// kernel32 serial, on a socat pty. Every 100 ms it sends one frame between line feeds:
//   LF 'W' 0x20 CR '0' kg(2 digits) '.' g(3 digits) CR then 7 spaces
// The weight in kg is what a test sets (Weight, up to 99.999) or a person types.
// Usage: StandIns.Devices.exe Digi980Scale LINK   (e.g. COM7; type a weight such as 1.25, an empty line ends it)
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace StandIns.Devices
{
    public class Digi980Scale : IDisposable
    {
        readonly string link;
        SocatPty pty;
        Thread sender;

        public decimal Weight { get; set; }

        public Digi980Scale(string link)
        {
            this.link = link;
        }

        public static int Run(string[] args)
        {
            using (var scale = new Digi980Scale(args.Length > 0 ? args[0] : "COM7"))
            {
                scale.Start();
                Console.WriteLine("Digi DS-980 scale on " + scale.link + "; type a weight in kg, an empty line ends it.");
                string line;
                while (!string.IsNullOrEmpty(line = Console.ReadLine()))
                    scale.Weight = decimal.Parse(line, CultureInfo.InvariantCulture);
            }
            return 0;
        }

        public void Start()
        {
            pty = new SocatPty(link);
            sender = new Thread(Send) { IsBackground = true };
            sender.Start();
        }

        void Send()
        {
            var output = pty.Output;
            try
            {
                while (true)
                {
                    string weight = Weight.ToString("00.000", CultureInfo.InvariantCulture);
                    var frame = Encoding.ASCII.GetBytes("\nW \r0" + weight + "\r       ");
                    output.Write(frame, 0, frame.Length);
                    output.Flush();
                    Thread.Sleep(100);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
        }

        public void Dispose()
        {
            pty?.Dispose();
            pty = null;
        }
    }
}
